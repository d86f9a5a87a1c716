/*
 * Shows a Google map and marks the device location supplied by the GPS service. The marker can be
 * placed from three places: SetupMapIfNeeded at creation if the map is already available, the
 * GetLocation background loop, and the service's OnComplete event. If the map is not ready when
 * OnComplete fires, that event hands off to the WaitForMap loop. Both loops poll every 100 ms, run
 * their map work through RunOnUiThread, and stop once done or once the activity is destroyed.
 */
namespace Torronex.Mobile.Droid.Views
{
	using System.Threading;
	using System.Threading.Tasks;

	using Android.App;
	using Android.Gms.Maps;
	using Android.Gms.Maps.Model;
	using Android.OS;
	using Android.Views;

	using Cirrious.MvvmCross.Droid.Views;

	using Torronex.Mobile.Core.Services;
	using Torronex.Mobile.Core.ViewModels;
	using Torronex.Mobile.Services;

	using Cirrious.CrossCore;

	[Activity(NoHistory = true)]
	[IntentFilter(
		new[]
			{
				"android.nfc.action.NDEF_DISCOVERED"
			}, Categories = new[] { "android.intent.category.DEFAULT" })]
	public class InOutView : MvxActivity
	{
		// The camera zoom level used every time a marker is placed.
		private const int zoom = 10;

		private MapFragment _mapFragment;

		private GoogleMap _map;

		private GPSService service;

		private LatLng location;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.RequestWindowFeature(WindowFeatures.CustomTitle);

			this.SetContentView(Resource.Layout.InOut);
			this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);

			this.service = (GPSService)Mvx.Resolve<IGPSService>();
			this.service.OnComplete += this.service_OnComplete;

			this.InitMapFragment();
			this.SetupMapIfNeeded();

			// The polling loop runs off the UI thread so that Thread.Sleep does not block the
			// interface.
			Task.Factory.StartNew(this.GetLocation);
		}

		private void service_OnComplete(object sender, System.EventArgs e)
		{
			this._map = this._mapFragment.Map;
			// Stop returns the location that becomes the marker position.
			var loc = this.service.Stop();
			this.location = new LatLng(loc.Latitude, loc.Longitude);

			if (this._map != null)
			{
				var options = new MarkerOptions();
				options.SetPosition(this.location);
				options.SetTitle(string.Empty);
				this._map.AddMarker(options);
				this._map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(this.location, zoom));
			}
			else
			{
				// The location is already set at this point, so WaitForMap only has to wait for
				// the map to appear.
				Task.Factory.StartNew(this.WaitForMap);
			}
			// The handler removes itself so it places the marker once. Removing it again in
			// OnDestroy then has no effect.
			this.service.OnComplete -= this.service_OnComplete;
		}

		private void GetLocation()
		{
			var done = false;
			// done is written inside the UI-thread lambda and read here after each 100 ms sleep.
			// Because RunOnUiThread posts asynchronously from this thread, several lambdas may be
			// queued before the loop sees done.
			while (!done && !this.IsDestroyed)
			{
				this.RunOnUiThread(
					() =>
						{
							// done once the fix is on the map, here or in service_OnComplete
							done = this.location != null;
							this._map = this._mapFragment.Map;
							if (!done && this._map != null && this.service.HasLocation)
							{
								var loc = this.service.Stop();
								this.location = new LatLng(loc.Latitude, loc.Longitude);

								var options = new MarkerOptions();
								options.SetPosition(this.location);
								options.SetTitle(string.Empty);
								this._map.AddMarker(options);
								this._map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(this.location, zoom));
								done = true;
							}
						});
				Thread.Sleep(100);
			}
		}

		private void WaitForMap()
		{
			var done = false;
			while (!done && !this.IsDestroyed)
			{
				this.RunOnUiThread(
					() =>
						{
							this._map = this._mapFragment.Map;
							if (this._map != null)
							{
								var options = new MarkerOptions();
								options.SetPosition(this.location);
								options.SetTitle(string.Empty);
								this._map.AddMarker(options);
								this._map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(this.location, zoom));
								done = true;
							}
						});
				Thread.Sleep(100);
			}
		}

		private void InitMapFragment()
		{
			// An existing fragment tagged "map" is reused, so a recreated activity does not add a
			// duplicate map.
			this._mapFragment = this.FragmentManager.FindFragmentByTag("map") as MapFragment;
			if (this._mapFragment == null)
			{
				// To programmatically add the map, we first create a MapFragment.
				GoogleMapOptions mapOptions = new GoogleMapOptions().InvokeMapType(GoogleMap.MapTypeNormal)
					.InvokeZoomControlsEnabled(false)
					.InvokeCompassEnabled(true);

				var fragTx = this.FragmentManager.BeginTransaction();
				this._mapFragment = MapFragment.NewInstance(mapOptions);
				fragTx.Add(Resource.Id.map, this._mapFragment, "map");
				// Commit only schedules the transaction, so the fragment's Map can still be null
				// just afterwards, which is why the loops poll for it.
				fragTx.Commit();
			}
		}

		private void SetupMapIfNeeded()
		{
			if (this._map == null)
			{
				this._map = this._mapFragment.Map;
				// Stop is called even when the map is null, but location is only set when a map
				// exists. Otherwise GetLocation keeps polling.
				var loc = this.service.Stop();
				if (this._map != null)
				{
					this.location = new LatLng(loc.Latitude, loc.Longitude);

					var options = new MarkerOptions();
					options.SetPosition(this.location);
					options.SetTitle(string.Empty);
					this._map.AddMarker(options);
					this._map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(this.location, zoom));
				}
			}
		}

		public override void OnBackPressed()
		{
			((BaseViewModel)this.ViewModel).Home();
		}

		protected override void OnDestroy()
		{
			// The handler is detached in case OnComplete has not fired yet, so the service no
			// longer calls into a destroyed activity.
			this.service.OnComplete -= this.service_OnComplete;
			base.OnDestroy();
		}
	}
}
