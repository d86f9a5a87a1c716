/*
 * Shows the competence screen and at once opens the ZXing barcode scanner. The scanned text goes
 * to the view model's SetUrl, or the word Cancel when nothing usable came back.
 */
namespace Torronex.Mobile.Droid.Views
{
    using Android.App;
    using Android.OS;
    using Android.Views;

    using Cirrious.MvvmCross.Droid.Views;

    using Torronex.Mobile.Core.ViewModels;

    using ZXing;
    using ZXing.Mobile;

    [Activity(Label = "View for ViewCompetenceViewModel", NoHistory = true)]
    public class ViewCompetenceView : MvxActivity
    {
        /// <summary>
        /// Being async void, OnCreate returns to Android at the first await, and the rest runs
        /// after the scan ends. Exceptions from it are not caught here.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.RequestWindowFeature(WindowFeatures.CustomTitle);

            this.SetContentView(Resource.Layout.ViewCompetence);
            this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);

            // Scan the competence card: its barcode holds the URL to show
            Result scanResult = await new MobileBarcodeScanner(this).Scan();

            // A null result or blank text both become "Cancel", so SetUrl always gets a non-empty
            // string.
            var url = scanResult != null && !string.IsNullOrWhiteSpace(scanResult.Text) ? scanResult.Text : "Cancel";
            ((ViewCompetenceViewModel)this.ViewModel).SetUrl(url);
        }

        public override void OnBackPressed()
        {
            ((BaseViewModel)this.ViewModel).Home();
        }
    }
}
