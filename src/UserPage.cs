/*
 * Shows a map centred on fixed coordinates and fills it with coloured markers built from a
 * location list fetched as JSON from the server address in MainActivity.ip_add. OnCreate starts
 * getpins, which awaits CarregarPinos for the reply and then calls CriarPinos. Meanwhile OnCreate
 * looks up the map fragment and stores its map in the static field that CriarPinos adds markers
 * to. An options menu opens other screens by item title, and the back button is ignored.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System.Net;
using System.Threading.Tasks;
using System.Json;
using System;
using System.IO;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Vizinhos
{
    [Activity(Label = "UserPage")]
    public class UserPage : Activity
    {
        /// <summary>
        /// CriarPinos calls AddMarker on this field, so it must hold the fragment's map before the
        /// fetched reply is processed.
        /// </summary>
        public static GoogleMap map;

        public class Location
        {
            public int id { get; set; }

            public string titulo { get; set; }

            public string tipo { get; set; }

            public string latitude { get; set; }

            public string longitude { get; set; }
        }

        private void CriarPinos(JsonValue json)
        {
            // Buffer for the Location data
            var jsonlocations = JObject.Parse(json.ToString())["Locations"]["Location"];
            // The reply must hold a Locations object whose Location entry is an array of objects
            // with descricao, tipo, latitude and longitude; descricao becomes the marker title.
            List<Location> list = jsonlocations.Select(location => new Location()
            {
                titulo = (string)location["descricao"],
                tipo = (string)location["tipo"],
                latitude = (string)location["latitude"],
                longitude = (string)location["longitude"]
            }).ToList();


            foreach (Location record in list)
            {

                MarkerOptions markerOpt1 = new MarkerOptions();
                string titulo = record.titulo;
                string tipo = record.tipo;
                // Coordinates arrive as text; swapping the dot for a comma lets the pt-BR culture,
                // whose decimal separator is the comma, read "-19.93" as -19.93.
                var latitude = Convert.ToDouble(record.latitude.Replace(".", ","), new CultureInfo("pt-BR"));
                var longitude = Convert.ToDouble(record.longitude.Replace(".", ","), new CultureInfo("pt-BR"));

                // tipo assalto gives a red marker, infraestrutura a blue one, and any other value,
                // including null, a yellow one.
                if (tipo == "assalto")
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueRed));
                else
                    if (tipo == "infraestrutura")
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueBlue));
                else
                    markerOpt1.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueYellow));

                markerOpt1.SetPosition(new LatLng(latitude, longitude));
                markerOpt1.SetTitle(titulo);

                map.AddMarker(markerOpt1);
            }
        }

        /// <summary>
        /// This is the same GET-and-parse routine as in Registrar; failures propagate to getpins.
        /// </summary>
        public async Task<JsonValue> CarregarPinos(string url)
        {
            // Create an HTTP web request using the URL:
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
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
                    // Return the JSON document:
                    return jsonDoc;
                }
            }
        }

        /// <summary>
        /// The empty body keeps the back button from finishing this screen; the Sair menu item
        /// closes it instead.
        /// </summary>
        public override void OnBackPressed()
        {
            //do nothing.
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {

            MenuInflater.Inflate(Resource.Menu.menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Items are matched by their displayed title, so menu titles must equal these strings
            // exactly; the checks are independent, and the base call still runs afterwards.
            if (Convert.ToString(item.TitleFormatted) == "Adicionar")
            {
                StartActivity(typeof(Ocorrencia));
            }

            if (Convert.ToString(item.TitleFormatted) == "Procurar")
            {
                StartActivity(typeof(Procurar));

            }
            if (Convert.ToString(item.TitleFormatted) == "Sair")
            {
                // FinishAffinity closes this activity and the ones below it in the same task.
                FinishAffinity();
            }

            if (Convert.ToString(item.TitleFormatted) == "Sobre")
            {
                StartActivity(typeof(Info));

            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Chains the fetch and the marker creation; the returned 0 carries no information, and
        /// OnCreate does not read it.
        /// </summary>
        async Task<int> getpins(string url)
        {
            JsonValue json = await CarregarPinos(url);
            CriarPinos(json);
            return 0;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.OcorrenciasLayout);
            ActionBar.Title = "Ocorrências";


            var ip_add = MainActivity.ip_add;

            var url = "http://" + ip_add + "/app.php?get_data=1";

            // The fetch starts here, before map is assigned below; CriarPinos runs only after the
            // awaited request completes.
            var task = getpins(url);
            //Pega o fragment do mapa
            var frag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);

            //Pega o mapa do fragment
            map = frag.Map;

            //Variável de posição latitude e longitude
            var lagoinha = new LatLng(-19.931383, -43.937812);

            //Variável de posição de câmera 
            var builder = CameraPosition.InvokeBuilder();
            //Colocando o target dela na posição definida
            builder.Target(lagoinha);
            //Colocando o Zoom da câmera ao abrir
            builder.Zoom(15);

            //Construindo a câmera
            var cameraPosition = builder.Build();

            //Criando variável de posição de câmera para update
            var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

            //Null check do map
            if (map != null)
            {
                // Zoom controls and the initial camera, at zoom level 15 on the fixed coordinates,
                // are applied only when the fragment returned a map.
                map.UiSettings.ZoomControlsEnabled = true;
                map.MoveCamera(cameraUpdate);
            }
        }
    }
}
