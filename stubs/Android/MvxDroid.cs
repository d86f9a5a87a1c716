// Stand-in for MvvmCross 3's Android layer (Cirrious.MvvmCross.Droid): setup, splash screen, activity
// with its view model, presenter and main-thread dispatch, on the stand-in phone.
using System;
using System.Linq;
using System.Reflection;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Droid.Views
{
    public class MvxActivity : Activity
    {
        public MvxViewModel ViewModel { get; private set; }

        /// <summary>Creates the view model from the request that showed this activity.</summary>
        protected internal override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ViewModel = ((MvxViewModelRequest)Intent.Extras[MvxAndroidViewPresenter.LaunchData]).CreateViewModel();
        }

        public override void SetContentView(int layoutResId)
        {
            SetContentView(Android.Views.LayoutInflater.Inflate(layoutResId, ViewModel));
        }
    }

    /// <summary>Shows a view model in the activity named after it (HomeViewModel: HomeView).</summary>
    public class MvxAndroidViewPresenter
    {
        internal const string LaunchData = "MvxLaunchData";
        internal Assembly ViewAssembly;

        public virtual void Show(MvxViewModelRequest request)
        {
            var view = ViewAssembly.GetTypes().First(t => t.Name == request.ViewModelType.Name.Replace("ViewModel", "View"));
            var intent = new Intent(Application.Context, view);
            intent.Extras[LaunchData] = request;
            Application.Context.StartActivity(intent);
        }

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
        }
    }

    /// <summary>Sets the app up through its Setup, then starts it.</summary>
    public class MvxSplashScreenActivity : Activity
    {
        protected internal override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var setup = GetType().Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(Platform.MvxAndroidSetup)));
            ((Platform.MvxAndroidSetup)Activator.CreateInstance(setup, ApplicationContext)).Initialize();
            // Setup runs to the end on the calling thread before the app starts. MvvmCross runs
            // part of it on a background thread and starts the app once it completes.
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}

namespace Cirrious.MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; private set; }

        protected abstract MvxApplication CreateApp();

        protected virtual MvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter();
        }

        /// <summary>Where the platform registers its services, before the app initialises.</summary>
        protected virtual void InitializeFirstChance()
        {
        }

        public void Initialize()
        {
            Mvx.Initialize();
            var presenter = CreateViewPresenter();
            presenter.ViewAssembly = GetType().Assembly;
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new Dispatcher(presenter));
            InitializeFirstChance();
            CreateApp().Initialize();
        }

        private class Dispatcher : IMvxViewDispatcher
        {
            private readonly MvxAndroidViewPresenter presenter;

            public Dispatcher(MvxAndroidViewPresenter presenter)
            {
                this.presenter = presenter;
            }

            public void ShowViewModel(MvxViewModelRequest request)
            {
                RequestMainThreadAction(() => presenter.Show(request));
            }

            public void ChangePresentation(MvxPresentationHint hint)
            {
                RequestMainThreadAction(() => presenter.ChangePresentation(hint));
            }

            public void RequestMainThreadAction(Action action)
            {
                Phone.Current.RunOnMainThread(action);
            }
        }
    }
}
