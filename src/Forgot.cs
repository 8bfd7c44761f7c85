/*
 * A screen with an email field and a button whose click handler only builds and shows a
 * confirmation dialog quoting the typed address, then leaves the screen once the dialog is
 * confirmed.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace Vizinhos
{
    [Activity(Label = "Forgot")]
    public class Forgot : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Forgot);
            
            var recovery = FindViewById<Button>(Resource.Id.recovery);
            var email = FindViewById<EditText>(Resource.Id.email);
            

            recovery.Click += (sender, e) =>
            {
                
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle("Sucesso!");

                alert.SetMessage("O e-mail de recuperação foi enviado para: " + email.Text);

                alert.SetPositiveButton("Ok!", (senderAlert, args) =>
                {
                    // Pressing OK acts like pressing back, which by default finishes this activity
                    // and returns to the one that started it.
                    OnBackPressed();
                });
                
                RunOnUiThread(() =>
                {
                    alert.Show();
                });

            };
        }

        
        
    }
}
