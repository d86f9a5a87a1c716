/*
 * Declares the launcher activity; NoHistory keeps it off the back stack.
 */
namespace Torronex.Mobile.Droid
{
    using Android.App;

    using Cirrious.MvvmCross.Droid.Views;

    [Activity(Label = "Torronex Mobile", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
    }
}
