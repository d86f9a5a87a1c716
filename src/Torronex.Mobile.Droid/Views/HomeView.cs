/*
 * Shows the home menu under the custom title and adapts it to two view-model flags. Kiosk mode
 * hides the menu panel. Without single sign-in the in/out button is hidden and the new-PIN button
 * is widened.
 */
namespace Torronex.Mobile.Droid.Views
{
	using Android.App;
	using Android.OS;
	using Android.Views;
	using Android.Widget;

	using Cirrious.MvvmCross.Droid.Views;

	using Torronex.Mobile.Core.ViewModels;

	[Activity(NoHistory = false)]
	public class HomeView : MvxActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The feature request has to come before SetContentView.
			this.RequestWindowFeature(WindowFeatures.CustomTitle);

			this.SetContentView(Resource.Layout.Home);
			this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);

			bool kiosk = ((HomeViewModel)this.ViewModel).Kiosk;
			LinearLayout menuPanel = this.FindViewById<LinearLayout>(Resource.Id.menuPanel);
			menuPanel.Visibility = kiosk ? ViewStates.Gone : ViewStates.Visible;

			if (!((HomeViewModel)this.ViewModel).SingleSignIn)
			{
				Button inOut = this.FindViewById<Button>(Resource.Id.inout);
				inOut.Visibility = ViewStates.Gone;

				Button newPin = this.FindViewById<Button>(Resource.Id.newpin);
				float density = Resources.DisplayMetrics.Density;
				// Converts 300 dp to pixels, with +0.5 rounding to the nearest pixel. At density
				// 2.0 this gives 300 * 2 + 0.5 = 600.5, which truncates to 600.
				newPin.SetWidth((int)(300f * density + 0.5f));
			}
		}
	}
}
