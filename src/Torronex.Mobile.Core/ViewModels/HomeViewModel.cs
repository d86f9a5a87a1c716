/*
 * Home screen view model that starts a background synchroniser when it is constructed. It also
 * exposes counts of unsent log events and stored people, read straight from DataStore. The
 * synchroniser's OnUpdate event makes the view re-read both counts. Each navigation command calls
 * StopSync before leaving, except ViewCompetence when LaunchService is null, which does nothing.
 * The two sign-in commands also start GPSService when the "CatpureGPS" setting holds "True", so
 * the next screen can wait for a position.
 */
using System;
using System.Linq;
using System.Runtime.Versioning;
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.Services;
using Torronex.Mobile.Core.Sync;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using Cirrious.MvvmCross.ViewModels;
using BradaLix.API.Interfaces;

namespace Torronex.Mobile.Core.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private ISynchroniser syncService = null;
        #region Constructor

        public HomeViewModel()
        {
            // Clear the backstack to remove the option to go back to the welcome menu
            this.ChangePresentation(new ClearHistoryPresentationHint());

            // Only create the Background process once.
            if(syncService == null)
            {
                syncService = Mvx.Resolve<ISynchroniser>();
                syncService.OnUpdate += syncService_OnUpdate;
            }

            // Started on every construction, so each new home screen restarts the background work
            // that StopSync halted when an earlier one navigated away.
            syncService.Start();
        }


        #endregion

        #region INIT

        public void Init()
        {
        }

        void syncService_OnUpdate()
        {
            // Raised by name, so these strings must match the PendingLogs and Employees property
            // names or the bound counts stop refreshing.
            this.RaisePropertyChanged("PendingLogs");
            this.RaisePropertyChanged("Employees");
        }


        #endregion

        #region Commands

        public IMvxCommand EnterPin
        {
            // Each read builds a new command object; these commands hold no state, so this only
            // costs an allocation.
            get { return new MvxCommand(DoEnterPin); }
        }

        public IMvxCommand GroupSignIn
        {
            get { return new MvxCommand(DoGroupSignIn); }
        }

        public IMvxCommand ViewCompetence
        {
            get { return new MvxCommand(DoViewCompetence); }
        }

        public IMvxCommand ShowSettings
        {
            get { return new MvxCommand(DoShowSettings); }
        }

        public bool SingleSignIn
        {
            get
            {
                // True only when the stored Value equals true.ToString(), which is "True"; a value
                // such as "true" or "1" reads as false.
                return DataStore.Get<Setting>(x => x.Name == "SingleSignIn").Value == true.ToString();
            }
        }

        public int PendingLogs
        {
            get
            {
                int i;
                // Each read opens and disposes a fresh context and re-runs the count, so the value
                // is current whenever OnUpdate prompts the view to re-read it.
                using (var _ctx = this.DataStore.CreateContext())
                {
                    // Counts events not yet marked OnServer; for example, 5 stored events of which
                    // 3 were uploaded gives 2.
                    i = DataStore.Query<LogEvent>(_ctx).Where(x => x.OnServer==false).Count();
                }

                return i;
            }
        }
        
        public int Employees
        {
            get
            {
                int i;
                using (var _ctx = this.DataStore.CreateContext())
                {
                    i = DataStore.Query<Person>(_ctx).Count();
                }

                return i;
            }
        }

        #endregion

        #region INIT
        
        /// <summary>
        /// Disconnect the background process
        /// </summary>
        private void StopSync()
        {
            syncService.OnUpdate -= syncService_OnUpdate;
			if (syncService != null)
            {
                syncService.Stop();
            }
        }
        
        #endregion


        #region Methods

        private void DoShowSettings()
        {
            // Stopping first keeps the synchroniser and this view's OnUpdate handler from running
            // while another screen is shown.
            StopSync();
            ShowViewModel<SettingsViewModel>();
        }

        private void DoGroupSignIn()
        {
            StopSync();
            // only start the GPS if needed
            var setting =
                DataStore.Get<Setting>(x => x.Name == "CatpureGPS");
            // Same "True" string comparison as SingleSignIn; any other value leaves GPS off.
            if (setting.Value == true.ToString())
            {
                GPSService.Start();
            }
            ShowViewModel<InOutViewModel>();
        }

        private void DoEnterPin()
        {
            StopSync();
            // only start the GPS if needed
            var setting =
              DataStore.Get<Setting>(x => x.Name == "CatpureGPS");
            if (setting.Value == true.ToString())
            {
                GPSService.Start();
            }
            ShowViewModel<EnterPinViewModel>();
        }

        private void DoViewCompetence()
        {
            // Only when LaunchService is set does this stop the synchroniser and navigate;
            // otherwise the command does nothing and sync keeps running.
            if (LaunchService != null)
            {
                StopSync();
                ShowViewModel<ViewCompetenceViewModel>();
            }
        }

        #endregion
        
    }
       
}
