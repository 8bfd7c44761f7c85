/*
 * Runs the login screen the app launches into. It initializes Xamarin.Forms and its maps, and on a
 * login tap sends the user name and password as a GET query to the server's app.php. It then
 * parses the JSON reply and either greets the user and opens UserPage or reports the failure. The
 * server host and the login result are public static fields, so other code such as Ocorrencia
 * reads them for the life of the process.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android; 
using Android.Locations;
using Newtonsoft.Json;
using Android.Provider;
using System.Threading.Tasks;
using Java.Lang;
using System.Net;
using System.Json;
using System.IO;

namespace Vizinhos
{
    [Activity(Label = "Vizinhos", MainLauncher = true, Icon = "@mipmap/icon")]
    public class MainActivity : Activity
    {
		public static string ip_add = Environment.GetEnvironmentVariable("VIZINHOS_SERVER") ?? "server.example";
        /// <summary>
        /// Holds the string "NULL" until a login succeeds, after which it keeps the name returned
        /// by the server.
        /// </summary>
        public static string logged_user = "NULL";
        void ParseAndDisplay(JsonValue json)
        {
            JsonValue LoginResult = json ["login"];
            // The reply's login field carries the user name on success and the text "NULL" on
            // failure. Any other value is treated as a successful login.
            if (LoginResult != "NULL")
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                logged_user = LoginResult;
                alert.SetTitle("Bem Vindo!");
                alert.SetMessage("Você foi logado como " + (string)LoginResult + "!");
                alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                {
                    // UserPage starts only after the user dismisses the welcome dialog.
                    StartActivity(typeof(UserPage));
                });

                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }
            else
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Erro!");
                alert.SetMessage("Usuário ou senha incorretos!");
                alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                {
                });

                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }
        }

        // This method fetches JSON from the given URL

		public async Task<JsonValue> FetchJsonAsync (string url)
		{
			// Create an HTTP web request using the URL:
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new System.Uri(url));
			// A plain GET with no body. The reply is read fully and parsed on a pool thread before
			// the using blocks dispose the response and its stream.
			request.ContentType = "application/json";
			request.Method = "GET";

            // Send the request to the server and wait for the response:
			using (WebResponse response = await request.GetResponseAsync ()) {
				// Get a stream representation of the HTTP web response:
				using (Stream stream = response.GetResponseStream ()) {
					// Use this stream to build a JSON document object:
					JsonValue jsonDoc = await Task.Run (() => JsonObject.Load (stream));
					Console.Out.WriteLine ("Response: {0}", jsonDoc.ToString ());
					// Return the JSON document:
					return jsonDoc;
				}
			}
		}
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Both Forms and the Forms maps are initialized before any layout is set. Info's
            // Device.OpenUri calls depend on Forms being initialized here.
            Xamarin.FormsMaps.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            SetContentView(Resource.Layout.Login);

            EditText user = FindViewById<EditText>(Resource.Id.editText1);
            EditText senha = FindViewById<EditText>(Resource.Id.editText2);
            TextView forgetpassword = FindViewById<TextView>(Resource.Id.esquecers);
            forgetpassword.Click += delegate
            {
                StartActivity(typeof(Forgot));
            };
            Button login_button = FindViewById<Button>(Resource.Id.button1);
            login_button.Click += async (sender, e) =>
            {
                // With either field empty the tap does nothing and no request is sent.
                if (user.Text.Length > 0 && senha.Text.Length > 0)
                {
                    // Escaping keeps credentials from breaking the query; a user name such as
                    // "a&b" is sent as "a%26b".
                    string url = "http://" + ip_add + "/app.php?logar=1&login=" + System.Uri.EscapeDataString(user.Text) + "&senha=" + System.Uri.EscapeDataString(senha.Text);
                    try
                    {
                        JsonValue json = await FetchJsonAsync(url);
                        // Populate the UI with the JSON data:
                        ParseAndDisplay(json);
                    }
                    catch (System.Exception ex)
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Erro!");
                        // Any exception from the request, the JSON parsing or ParseAndDisplay ends
                        // here, and the full exception text is shown to the user.
                        alert.SetMessage("O servidor não responde, tente novamente mais tarde.\nErro: " + ex);
                        alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                        {
                        });

                        RunOnUiThread(() =>
                        {
                            alert.Show();
                        });

                    }
                }
            };
            Button register_button = FindViewById<Button>(Resource.Id.buttonRegista);
            register_button.Click += delegate
            {
                StartActivity(typeof(Registrar));
            };
		}
        /// <summary>
        /// Left empty so the back button does nothing on the login screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}
