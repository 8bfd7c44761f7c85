using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Locations;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace Vizinhos
{
    [Activity(Label = "Procurar")]
    public class Procurar : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Procurar);
            Button local_button = FindViewById<Button>(Resource.Id.buttonProcurar);
            // When the geocoder finds nothing, the list is empty and the click leaves the screen
            // as it is.
            local_button.Click += delegate
            {
                EditText procurar = FindViewById<EditText>(Resource.Id.local_procurar);
                // Instantiate the Geocoder.
                Geocoder geo = new Geocoder(this);
                // Retrieve only one address.
                IList<Android.Locations.Address> addresses = geo.GetFromLocationName(procurar.Text, 1);
                // If an address is successfully found...
                addresses.ToList().ForEach(addr =>
                {
                    // Gets the Latitude and Longitude of the found address.
                    Double lng = addr.Longitude;
                    Double lat = addr.Latitude;
                    // Creates a LatLng object, to be used when animating the camera.
                    var map = UserPage.map;

                    LatLng latLng = new LatLng(lat, lng);

                    // Finally one last object is created. This is used to set the attributes of the camera, such as its position, zoom level,
                    // the angle of the camera, etc.
                    CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
                    builder.Target(latLng);
                    // Zoom 15 shows a wider area than the 18 used when Ocorrencia places a marker.
                    builder.Zoom(15);
                    // Everything is set, so the builder creates a CameraPosition object.
                    CameraPosition cameraPosition = builder.Build();

                    // And finally, there is a final object created, a CameraUpdate. These objects are used to animate the Camera. There
                    // are several ways to get a CameraUpdate, and below, the CameraUpdateFactory is used for this.
                    var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);


                    // With the map object obtained earlier, and the CameraUpdate object, the camera is asked to move to the specified
                    // position. The map.UiSettings.ZoomControlsEnabled attribute is set to true to enable zoom controls.

                    map.UiSettings.ZoomControlsEnabled = true;
                    // This moves the camera of the shared UserPage.map, so the new view is what
                    // appears after this screen closes.
                    map.MoveCamera(cameraUpdate);
                    // At most one address is requested, so this runs no more than once per click
                    // and returns to the map.
                    OnBackPressed();

                });
            };
        }
    }
}
