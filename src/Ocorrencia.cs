/*
 * Registers an incident. On the OK tap it reads the chosen type from two radio buttons, geocodes
 * the typed place and drops a colored marker on the UserPage map. It then centers the camera
 * there, reports the incident to the server with a GET request and shows the JSON verdict. The
 * coordinates live outside the click handler, so they persist between taps. Every exception along
 * this path ends in one error dialog that leaves the screen open for another try.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Json;
using System.IO;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;

namespace Vizinhos
{
    [Activity(Label = "Ocorrencia")]
    public class Ocorrencia : Activity
    {
        void ParseAndDisplay(JsonValue json)
        {
            JsonValue RegistroResult = json["registro"];
            // Only the exact value "Sucesso" counts as registered, and any other reply shows the
            // error text. Both dialogs close the screen when acknowledged.
            if(RegistroResult == "Sucesso"){
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Atenção!");
                alert.SetMessage("A ocorrência foi registrada com sucesso!");
                alert.SetPositiveButton("Ok!", (senderAlert, args) => {
                    OnBackPressed ();
                });

                RunOnUiThread(() => {
                    alert.Show();
                });
            }
            else{
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Erro!");
                alert.SetMessage("Erro ao registrar ocorrência!");
                alert.SetPositiveButton("Ok!", (senderAlert, args) => {
                    OnBackPressed();
                });

                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }
        }

        // This method fetches JSON from the given URL

        public async Task<JsonValue> FetchJsonAsync(string url)
        {
            // Create an HTTP web request using the URL:
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new System.Uri(url));
            // Same fetch as in MainActivity: a GET whose reply is parsed on a pool thread, since
            // JsonObject.Load reads the stream synchronously.
            request.ContentType = "application/json";
            request.Method = "GET";

            // Send the request to the server and wait for the response:
            using (WebResponse response = await request.GetResponseAsync())
            {
                // Get a stream representation of the HTTP web response:
                using (Stream stream = response.GetResponseStream())
                {
                    // Use this stream to build a JSON document object:
                    JsonValue jsonDoc = await Task.Run(() => JsonObject.Load(stream));
                    Console.Out.WriteLine("Response: {0}", jsonDoc.ToString());
                    // Return the JSON document:
                    return jsonDoc;
                }
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DialogCustomMessage);
            // Get our button from the layout resource,
            // and attach an event to it
            Button addbtnok = FindViewById<Button>(Resource.Id.button1);
            EditText des = FindViewById<EditText>(Resource.Id.editText2);
            EditText local = FindViewById<EditText>(Resource.Id.editText7);

            // Start at -1 and are overwritten only when geocoding finds a place. Because they sit
            // outside the handler, a tap whose lookup finds nothing reuses the previous tap's
            // coordinates, or -1 and -1 before any match.
            double addlat = -1;
            double addlong = -1;
            addbtnok.Click += async (sender, e) =>
            {
                MarkerOptions markerOpt1 = new MarkerOptions();
                string ip = MainActivity.ip_add;

                RadioButton assalto = FindViewById<RadioButton>(Resource.Id.frag1);
                RadioButton infra = FindViewById<RadioButton>(Resource.Id.frag2);
                string descricao = des.Text;
                String tipo;
                // Type and marker color go together: assalto is red and infraestrutura blue.
                // Anything else, including neither button checked, is sent as acidente with a
                // yellow marker.
                if (assalto.Checked)
                {
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueRed));
                    tipo = "assalto";
                }
                else if (infra.Checked)
                {
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueBlue));
                    tipo = "infraestrutura";
                }
                else
                {
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueYellow));
                    tipo = "acidente";
                }

                try
                {
                    Geocoder geo = new Geocoder(this);
                    // Asks for at most one match, so the ForEach below runs once or not at all.
                    IList<Address> addresses = geo.GetFromLocationName(local.Text, 1);
                    addresses.ToList().ForEach(addr => { addlong = addr.Longitude; addlat = addr.Latitude; markerOpt1.SetPosition(new LatLng(addr.Latitude, addr.Longitude)); });

                    markerOpt1.SetTitle(descricao);

                    // The marker is added before the server is contacted, so it stays on the map
                    // even if registration then fails.
                    UserPage.map.AddMarker(markerOpt1);

                    LatLng latLng = new LatLng(addlat, addlong);

                    CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
                    builder.Target(latLng);
                    // Zoom 18 is closer than the 15 that Procurar uses when searching.
                    builder.Zoom(18);
                    CameraPosition cameraPosition = builder.Build();

                    var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                    UserPage.map.MoveCamera(cameraUpdate);

                    // Coordinates use the invariant culture so the decimal separator is always a
                    // dot; under a Portuguese locale -19.5 would otherwise be written -19,5. Place
                    // and description are escaped, while tipo is one of three fixed words.
                    string url = "http://" + ip + "/app.php?ocorrencia=1&local=" + System.Uri.EscapeDataString(local.Text) + "&tipo=" + tipo + "&lat=" + addlat.ToString(CultureInfo.InvariantCulture) + "&long=" + addlong.ToString(CultureInfo.InvariantCulture) + "&descricao="  + System.Uri.EscapeDataString(des.Text);
                    JsonValue json = await FetchJsonAsync(url);
                    // Populate the UI with the JSON data:
                    ParseAndDisplay(json);
                }
                catch (Exception)
                {
                    // Geocoder, map and network exceptions all land here. Unlike the dialogs in
                    // ParseAndDisplay, this one does not close the screen, so the form can be sent
                    // again.
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Erro!");
                    alert.SetMessage("Erro ao registrar ocorrência!");
                    alert.SetPositiveButton("Ok!", (senderAlert, args) => {
                    });

                    RunOnUiThread(() => {
                        alert.Show();
                    });
                }
            };
        }
    }
}
