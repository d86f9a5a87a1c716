namespace Torronex.Mobile.Droid
{
    using System.Linq;

    using Android;

    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;

    using Torronex.Mobile.Core.ViewModels;

    public class Presenter : MvxAndroidViewPresenter
    {
        public override void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is ClearHistoryPresentationHint)
            {
                // Drop the back stack: finish every activity below the one in front
                foreach (var activity in Phone.Current.Activities.Take(Phone.Current.Activities.Count - 1).ToList())
                {
                    activity.Finish();
                }
            }

            base.ChangePresentation(hint);
        }
    }
}
