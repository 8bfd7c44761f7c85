// Stand-in for Xamarin.Forms' Android platform and Xamarin.Forms.Maps: Init has nothing to set up here,
// and Device.OpenUri records the address, as the phone would open it in its browser.
using System;
using Android.App;
using Android.OS;
using StandIn;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class Device
    {
        public static void OpenUri(Uri uri) => Phone.Opened.Add(uri.ToString());
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class Platform
    {
    }
}
