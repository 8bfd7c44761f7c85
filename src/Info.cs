/*
 * Shows an information screen whose three image buttons each open an external web page through
 * Xamarin.Forms' Device.OpenUri. That call relies on the Forms initialization done in
 * MainActivity.OnCreate, and the activity keeps no state of its own.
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
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android; 
using Android.Locations;
using Newtonsoft.Json;
using Android.Provider;
using Java.Lang;
using System.Json;

namespace Vizinhos
{
    [Activity(Label = "Info")]
    public class Info : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Info);
            ActionBar.Title = "Informações";
			// Each button is bound to one fixed address. Tapping it leaves the app for the page
			// while this activity stays on the back stack.
			ImageButton sids = FindViewById<ImageButton>(Resource.Id.imageButton1);
            sids.Click += delegate
            {
                Device.OpenUri (new Uri ("https://delegaciavirtual.sids.mg.gov.br/"));
            };
            ImageButton pbh = FindViewById<ImageButton>(Resource.Id.imageButton2);
            pbh.Click += delegate
            {
                Device.OpenUri(new Uri("http://portaldeservicos.pbh.gov.br/portalservicos/view/paginas/escolheHome.jsf"));
            };
            ImageButton provider = FindViewById<ImageButton>(Resource.Id.imageButton3);
            provider.Click += delegate
            {
                Device.OpenUri(new Uri("http://www.provider.example/"));
            };
}

    }
}
