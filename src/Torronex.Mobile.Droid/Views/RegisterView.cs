/*
 * Shows the Register layout under the custom title. NoHistory drops it once left, and Back keeps
 * Activity's default of finishing it.
 */
namespace Torronex.Mobile.Droid.Views
{
    using Android.App;
    using Android.OS;
    using Android.Views;

    using Cirrious.MvvmCross.Droid.Views;

    [Activity(Label = "View for RegisterViewModel", NoHistory = true)]
    public class RegisterView : MvxActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Window features are requested before SetContentView, as Android requires.
            this.RequestWindowFeature(WindowFeatures.CustomTitle);

            this.SetContentView(Resource.Layout.Register);
            this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);
        }
    }
}
