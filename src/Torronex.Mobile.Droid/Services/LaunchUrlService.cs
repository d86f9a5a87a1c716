/*
 * Opens a System.Uri by passing its text to an Android view intent started from the application
 * context.
 */
namespace Torronex.Mobile.Services
{
    using System;

    using Android.App;
    using Android.Content;

    using Torronex.Mobile.Core.Services;

    /// <summary>
    /// Opens a URL in the phone's browser.
    /// </summary>
    public class LaunchUrlService : ILaunchUrlService
    {
        public void Launch(Uri url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url.ToString()));
            // NewTask is needed because the application context is not an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
