namespace Torronex.Mobile.Services
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Locations;

    using Torronex.Mobile.Core.Services;

    using Location = Torronex.Mobile.Core.Services.Location;

    /// <summary>
    /// Listens to the location manager from Start until Stop, and raises OnComplete at each fix.
    /// A Stop before the first fix returns what is known and goes on listening for that fix.
    /// </summary>
    public class GPSService : IGPSService, ILocationListener
    {
        private Location location;

        public event EventHandler OnComplete;

        public bool HasLocation { get; private set; }

        private LocationManager Manager
        {
            get { return (LocationManager)Application.Context.GetSystemService(Context.LocationService); }
        }

        public void Start()
        {
            this.HasLocation = false;
            // Uses the GPS provider only, with 0 ms and 0 m minimums, so every fix the hardware
            // gives is delivered.
            this.Manager.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, this);
        }

        public Location Stop()
        {
            // Before the first fix, updates stay on, so that fix still arrives and raises
            // OnComplete.
            if (this.HasLocation)
            {
                this.Manager.RemoveUpdates(this);
            }

            // This is null until the first fix in this process. After that it is the last fix,
            // even one from an earlier Start.
            return this.location;
        }

        public void OnLocationChanged(Android.Locations.Location fix)
        {
            // Only latitude and longitude are kept.
            this.location = new Location { Latitude = fix.Latitude, Longitude = fix.Longitude };
            this.HasLocation = true;
            if (this.OnComplete != null)
            {
                this.OnComplete(this, EventArgs.Empty);
            }
        }
    }
}
