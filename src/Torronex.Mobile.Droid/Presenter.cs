/*
 * Presents MvvmCross view models and keeps a list of the app's live activities, filled by the
 * application lifecycle callbacks registered in the constructor. A history-clearing hint finishes
 * every tracked activity but the newest, then the base presenter handles the hint as usual.
 */
namespace Torronex.Mobile.Droid
{
    using System.Collections.Generic;
    using System.Linq;

    using Android.App;
    using Android.Content;
    using Android.OS;

    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;

    using Torronex.Mobile.Core.ViewModels;

    /// <summary>
    /// Shows view models as MvvmCross does, and on a ClearHistoryPresentationHint drops the back stack.
    /// </summary>
    public class Presenter : MvxAndroidViewPresenter, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Activities in creation order, so the last entry is the newest one.
        /// </summary>
        private readonly List<Activity> activities = new List<Activity>();

        /// <summary>
        /// The cast throws InvalidCastException unless the context given is the Application itself.
        /// </summary>
        public Presenter(Context applicationContext)
        {
            ((Application)applicationContext).RegisterActivityLifecycleCallbacks(this);
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            // With three tracked activities, Take(2) finishes the first two. ToList snapshots them
            // because destruction callbacks remove entries from this same list. An empty list
            // gives Take(-1), which yields nothing.
            if (hint is ClearHistoryPresentationHint)
            {
                // Finish every activity below the one in front
                foreach (var activity in this.activities.Take(this.activities.Count - 1).ToList())
                {
                    activity.Finish();
                }
            }

            base.ChangePresentation(hint);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            this.activities.Add(activity);
        }

        public void OnActivityDestroyed(Activity activity)
        {
            this.activities.Remove(activity);
        }
    }
}
