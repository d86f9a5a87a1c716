/*
 * Shows the result of a logged event with the LogEventSuccess layout under the custom title.
 * NoHistory removes it from history once left. Back goes to the home screen instead of to the
 * previous screen.
 */
namespace Torronex.Mobile.Droid.Views
{
    using Android.App;
    using Android.OS;
    using Android.Views;

    using Cirrious.MvvmCross.Droid.Views;

    using Torronex.Mobile.Core.ViewModels;

    [Activity(Label = "View for LogEventSuccessViewModel", NoHistory = true)]
    public class LogEventSuccessView : MvxActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Must precede SetContentView, or the custom title cannot be installed.
            this.RequestWindowFeature(WindowFeatures.CustomTitle);

            this.SetContentView(Resource.Layout.LogEventSuccess);
            this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);
        }

        public override void OnBackPressed()
        {
            ((BaseViewModel)this.ViewModel).Home();
        }
    }
}
