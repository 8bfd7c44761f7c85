/*
 * Collects six registration fields, checks that each holds at least three characters and that the
 * CPF value passes a check-digit test, then sends them all as query parameters of a GET request to
 * the server address held in MainActivity.ip_add. FetchJsonAsync parses the reply, and
 * ParseAndDisplay then either stores the login in MainActivity.logged_user and opens UserPage or
 * shows the server's message. Any exception from the request, the parsing or the display step
 * lands in a single catch that shows an error dialog.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System.Net;
using System.Threading.Tasks;
using System.Json;
using System;
using System.IO;
using Android.Text;

namespace Vizinhos
{
    [Activity(Label = "Registrar")]
    public class Registrar : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.Registro);

            base.OnCreate(savedInstanceState);
            var nome = FindViewById<EditText>(Resource.Id.nome);
            var telefone = FindViewById<EditText>(Resource.Id.telefone);
            var cpf = FindViewById<EditText>(Resource.Id.cpf);
            var endereco = FindViewById<EditText>(Resource.Id.endereco);
            var senha = FindViewById<EditText>(Resource.Id.senha);
            var login = FindViewById<EditText>(Resource.Id.login);
            var registrar = FindViewById<Button>(Resource.Id.registrar);

            cpf.TextChanged += (sender, e) =>
            {

            };

            registrar.Click += async (sender, e) =>
            {
                string ip_add = MainActivity.ip_add;
                // Length > 2 means each field needs at least three characters; if any one fails,
                // both the CPF test and the request are skipped.
                if (nome.Text.Length > 2 && telefone.Text.Length > 2 && cpf.Text.Length > 2 && endereco.Text.Length > 2 && login.Text.Length > 2 && senha.Text.Length > 2)
                {
                    if (checka_cpf(cpf.Text))
                    {

                        // Each value goes through Uri.EscapeDataString so that an &, = or space
                        // typed by the user stays inside its own parameter instead of splitting
                        // the query.
                        var uri = "http://" + ip_add + "/app.php?registro=1&nome=" + Uri.EscapeDataString(nome.Text) + "&telefone=" + Uri.EscapeDataString(telefone.Text) + "&cpf=" + Uri.EscapeDataString(cpf.Text) + "&endereco=" + Uri.EscapeDataString(endereco.Text) + "&login=" + Uri.EscapeDataString(login.Text) + "&senha=" + Uri.EscapeDataString(senha.Text);
                        try
                        {
                            var json = await FetchJsonAsync(uri);

                            // ParseAndDisplay runs inside the try, so an exception thrown while
                            // reading the reply also ends in the error dialog below.
                            ParseAndDisplay(json, login.Text);
                        }
                        catch (Exception ex)
                        {
                            var alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Erro!");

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
                    else
                    {
                        var alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Erro!");

                        alert.SetMessage("CPF inválido!");

                        alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                        {
                        });

                        RunOnUiThread(() =>
                        {
                            alert.Show();
                        });

                    }
                }
                else
                {
                    var alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Erro!");

                    alert.SetMessage("Preencha todos os campos adequadamente!");

                    alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                    {
                    });

                    RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            };
        }

        bool checka_cpf(string cpf)
        {
            // Dots, hyphens and spaces are stripped so that input formatted as ddd.ddd.ddd-dd is
            // tested as bare digits; any other character remains and fails the digit loop.
            string digitos = cpf.Replace(".", "").Replace("-", "").Replace(" ", "");
            // The length test runs first, so digitos[0] is only read on a non-empty string; eleven
            // copies of one digit are rejected before any checksum.
            if (digitos.Length != 11 || digitos == new string(digitos[0], 11))
            {
                return false;
            }
            foreach (char digito in digitos)
            {
                if (digito < '0' || digito > '9')
                {
                    return false;
                }
            }
            // Two passes compute the check digits: with tamanho 9 the first nine digits are
            // weighted 10 down to 2 and must match the tenth, and with tamanho 10 the first ten
            // are weighted 11 down to 2 and must match the eleventh.
            for (int tamanho = 9; tamanho <= 10; tamanho++)
            {
                int soma = 0;
                for (int i = 0; i < tamanho; i++)
                {
                    soma += (digitos[i] - '0') * (tamanho + 1 - i);
                }
                // A sum of 295 gives 2950 % 11 = 2, so the expected digit is 2; a remainder of 10,
                // as from a sum of 1, wraps to 0 through the final % 10.
                if (soma * 10 % 11 % 10 != digitos[tamanho] - '0')
                {
                    return false;
                }
            }
            return true;
        }

        void ParseAndDisplay(JsonValue json, string login)
        {
            var registroResult = json["registro"];
            // Only the value Sucesso counts as success; any other value is shown as the error
            // text.
            if (registroResult == "Sucesso")
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle("Parabéns!");

                alert.SetMessage("Você foi registrado com sucesso!");

                alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                {
                    // The login is stored in the shared static only when the user confirms, just
                    // before UserPage starts.
                    MainActivity.logged_user = login;
                    StartActivity(typeof(UserPage));
                });

                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }
            else
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle("Erro!");

                alert.SetMessage(Convert.ToString(registroResult));

                alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                {
                    OnBackPressed();
                });
                RunOnUiThread(() =>
                {
                    alert.Show();
                });
            }


        }

        /// <summary>
        /// Issues a GET to the URL and parses the whole response body as JSON on a thread-pool
        /// task; network and parse failures propagate to the caller.
        /// </summary>
        public async Task<JsonValue> FetchJsonAsync(string url)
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
    }
}
