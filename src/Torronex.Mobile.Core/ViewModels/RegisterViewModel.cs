/*
 * Device registration screen. Init clears navigation history and creates the Register and SignUp
 * commands, both disabled while IsRunning is true. Init must run before IsRunning is set, because
 * that setter raises CanExecuteChanged on those commands. DoRegister checks the form, then on a
 * background task registers with the API, stores the returned device id and URL as settings,
 * downloads people through a Synchroniser and navigates to the success or failure screen. Status
 * is set from that task and posts its change notice to the main thread; IsRunning and navigation
 * are set inside InvokeOnMainThread.
 */
using System;
using Torronex.API;
using Torronex.API.Requests;
using Torronex.Mobile.Core.Model;
using Cirrious.MvvmCross.ViewModels;
using System.Threading.Tasks;
using Torronex.Mobile.Core.Sync;
using DeviceType = Torronex.API.Requests.DeviceType;

namespace Torronex.Mobile.Core.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        #region init

        public void Init()
        {
            this.ChangePresentation(new ClearHistoryPresentationHint());

            // The can-execute lambda re-reads IsRunning each time, so a registration in progress
            // disables both buttons until the task finishes or fails.
            register = new MvxCommand(DoRegister
            , () => IsRunning == false);

            signup = new MvxCommand(DoSignUp
            , () => IsRunning == false);
        }

        #endregion



        #region Properties

        public String Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// DoRegister does not check this one, so registration goes ahead with it empty or null.
        /// </summary>
        public string MobileNumber { get; set; }
        
        public String SiteName { get; set; }

        public string Company { get; set; }
        
        public bool IsRunning
        {
            get { return isRunning; }
            // Also re-evaluates both commands, so the background task sets this only through
            // InvokeOnMainThread to keep those events on the main thread.
            private set
            {
                isRunning = value;
                register.RaiseCanExecuteChanged();
                signup.RaiseCanExecuteChanged();
                RaisePropertyChanged("IsRunning");
            }
        }

        public String Status
        {
            get { return status; }
            private set
            {
                status = value;
                // Status is set from the background task, so the change notice is posted to the
                // main thread for bindings.
                InvokeOnMainThread (() => RaisePropertyChanged("Status"));
            }
        }

        public bool Result
        {
            get { return result; }
            private set
            {
                result = value;
                RaisePropertyChanged("Result");
            }
        }

        #endregion

        #region Commands

        public IMvxCommand Register
        {
            get { return register; }
        }

        public IMvxCommand SignUp
        {
            get { return signup; }
        }

        #endregion


        #region Variables

        private MvxCommand register;
        private MvxCommand signup;
        private bool isRunning = false;
        private bool result = false;
        private string status = String.Empty;
        
        #endregion
        #region Methods

        private void DoRegister()
        {
            // If any of these is empty the method returns without feedback or a status change.
            if (!string.IsNullOrEmpty(Username) &&
                !string.IsNullOrEmpty(Password) &&
                !string.IsNullOrEmpty(SiteName) &&
                !string.IsNullOrEmpty(Company))
            {
                // Set before the task starts, so a second tap cannot start a parallel
                // registration.
                IsRunning = true;
                Result = false;

                Task.Factory.StartNew(() =>
                                          {
                                              Status = "Registering";

                                              try
                                              {
                                                  var url = string.Empty;
                                                  // The first Initialize points the API at a base URL
                                                  // built from Company by the format string; Register
                                                  // then fills url through the ref argument.
                                                  API.Interface.Instance.Initialize(Sync.Synchroniser.apikey, string.Format("https://{0}.timeclock.example/api",Company));
                                                  // Call API to register
                                                  string deviceId = API.Interface.Instance.Register(Username,
                                                                                                    Password,
                                                                                                    MobileNumber,
                                                                                                    DeviceType.Android,
                                                                                                    ref url,
                                                                                                    SiteName);
                                                  // An empty or null device id means registration was
                                                  // refused, and the else branch shows
                                                  // FailedViewModel.
                                                  if (!string.IsNullOrEmpty(deviceId))
                                                  {
                                                      // save settings
                                                      var deviceIdSetting = new Setting()
                                                                                {
                                                                                    Id = 1,
                                                                                    Name = "DeviceId",
                                                                                    Value = deviceId,
                                                                                };
                                                      // Settings use fixed Ids 1 and 2, and these same
                                                      // objects are passed to DownloadPeople below.
                                                      var urlSetting = new Setting()
                                                      {
                                                          Id = 2,
                                                          Name = "Url",
                                                          Value = url,
                                                      };
                                                      this.DataStore.Insert(deviceIdSetting);
                                                      this.DataStore.Insert(urlSetting);

                                                      Status = "Registered";

                                                      // Re-initializing with the url returned by Register
                                                      // sends later API calls, including the people
                                                      // download, to that address instead of the
                                                      // Company-based one.
                                                      API.Interface.Instance.Initialize(Sync.Synchroniser.apikey, url);

                                                      Status = "Downloading";
                                                      // download Site Employee Data
                                                      var synchroniser = new Synchroniser(this.DataStore);
                                                      // Runs synchronously on this task, so "Complete"
                                                      // appears only after the download returns.
                                                      synchroniser.DownloadPeople(deviceIdSetting, urlSetting, true);

                                                      Status = "Complete";
                                                      this.InvokeOnMainThread(() =>
                                                                       {
                                                                           IsRunning = false;
                                                                           ShowViewModel<SuccessViewModel>(true);
                                                                       });
                                                  }
                                                  else
                                                  {
                                                      Status = "Error";
                                                      this.InvokeOnMainThread(() =>
                                                                       {
                                                                           IsRunning = false;
                                                                           ShowViewModel<FailedViewModel>(true);
                                                                       });
                                                  }
                                              }
                                              catch (Exception ex)
                                              {
                                                  // Any exception from the API, the inserts or the
                                                  // download shows its message as Status and
                                                  // re-enables the commands without navigating;
                                                  // settings already inserted remain stored.
                                                  Status = ex.Message;
                                                  this.InvokeOnMainThread(() => IsRunning = false);
                                              }

                                          }


                    );




            }

        }

        private void DoSignUp()
        {
            // Only clears IsRunning, which re-raises CanExecuteChanged on both commands and
            // notifies the view; no request is sent.
            IsRunning = false;

        }
        
        #endregion
    }
}
