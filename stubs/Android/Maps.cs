// Stand-in for Google Maps (Android.Gms.Maps) and ZXing.Mobile's camera scanner, on the stand-in phone:
// markers are printed as they are added; a scan runs until the user shows a barcode or cancels.
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Views;

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    public class MarkerOptions
    {
        internal LatLng Position;

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            // The title is dropped in this stub, unlike Google Maps, which shows it in the
            // marker's info window.
            return this;
        }
    }

    public class Marker
    {
    }
}

namespace Android.Gms.Maps
{
    public class GoogleMapOptions
    {
        /// <summary>
        /// This option and the two below are ignored in this stub, which just returns the same
        /// builder; Google Maps applies them to the map it creates.
        /// </summary>
        public GoogleMapOptions InvokeMapType(int mapType)
        {
            return this;
        }

        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled)
        {
            return this;
        }

        public GoogleMapOptions InvokeCompassEnabled(bool enabled)
        {
            return this;
        }
    }

    public class CameraUpdate
    {
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate();
        }
    }

    public class GoogleMap
    {
        public const int MapTypeNormal = 1;

        public Marker AddMarker(MarkerOptions options)
        {
            Phone.Current.Print("map marker " + options.Position.Latitude + "," + options.Position.Longitude);
            return new Marker();
        }

        /// <summary>
        /// The camera never moves in this stub; Google Maps animates it to the update's position
        /// and zoom.
        /// </summary>
        public void AnimateCamera(CameraUpdate update)
        {
        }
    }

    /// <summary>Its map is there once the fragment is attached.</summary>
    public class MapFragment : Fragment
    {
        private readonly GoogleMap map = new GoogleMap();

        public static MapFragment NewInstance(GoogleMapOptions options)
        {
            return new MapFragment();
        }

        public GoogleMap Map
        {
            get { return Attached ? map : null; }
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        private TaskCompletionSource<Result> scan;

        public MobileBarcodeScanner(Context context)
        {
        }

        public bool UseCustomOverlay { get; set; }
        public View CustomOverlay { get; set; }

        public Task<Result> Scan()
        {
            scan = new TaskCompletionSource<Result>();
            Phone.Current.Scanner = this;
            return scan.Task;
        }

        public void Cancel()
        {
            Finish(null);
        }

        public void ToggleTorch()
        {
            Phone.Current.Print("torch toggled");
        }

        internal void Finish(Result result)
        {
            if (Phone.Current.Scanner == this)
                Phone.Current.Scanner = null;
            if (scan != null)
                scan.TrySetResult(result);
        }
    }
}
