/*
 * Configures MvvmCross for Android. It supplies the core App and the activity-tracking Presenter.
 * Before the framework's own first-chance setup, it registers singletons for SQLite connections,
 * the repository and each platform service.
 */
namespace Torronex.Mobile.Droid
{
    using System.IO;

    using Android.Content;

    using BradaLix.API.Interfaces;
    using BradaLix.API.Mobile.SQLite;

    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Community.Plugins.Sqlite;
    using Cirrious.MvvmCross.Droid.Platform;
    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;

    using Torronex.Mobile.Core.Model;
    using Torronex.Mobile.Core.Services;
    using Torronex.Mobile.Services;

    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext)
            : base(applicationContext)
        {
        }

        protected override MvxApplication CreateApp()
        {
            return new Core.App();
        }

        protected override MvxAndroidViewPresenter CreateViewPresenter()
        {
            return new Presenter(this.ApplicationContext);
        }

        protected override void InitializeFirstChance()
        {
            Mvx.RegisterSingleton<ISQLiteConnectionFactory>(new MvxSQLiteConnectionFactory());

            // The repository file is torronex.db in the app's files folder, and the four model
            // types are passed in before the repository is registered.
            var repository = new Repository();
            repository.Initialize(
                Path.Combine(this.ApplicationContext.FilesDir.AbsolutePath, "torronex.db"),
                new[] { typeof(Person), typeof(Setting), typeof(LogEvent), typeof(EventType) });
            Mvx.RegisterSingleton<IRepository>(repository);

            // Each service is one shared instance for the app's whole life, so event subscribers
            // and state such as NFC's started flag are shared by every view model.
            Mvx.RegisterSingleton<INFC>(new NFC());
            Mvx.RegisterSingleton<IGPSService>(new GPSService());
            Mvx.RegisterSingleton<IImageService>(new ImageService());
            Mvx.RegisterSingleton<IBiometricService>(new BiometricService());
            Mvx.RegisterSingleton<ILaunchUrlService>(new LaunchUrlService());

            // The base call comes after all the registrations above.
            base.InitializeFirstChance();
        }
    }
}
