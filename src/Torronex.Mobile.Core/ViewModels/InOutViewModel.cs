/*
 * Clock-in and clock-out screen that ties a GPS position to an IN or OUT log event. Init picks the
 * mode. With a person id it takes the GPS position at once and enables both commands; without one
 * the commands stay disabled until GPSService raises OnComplete. DoIn and DoOut either save a
 * LogEvent for the known person and go to the success or failure screen, or pass the event code on
 * to the group PIN screen. Home, DoIn and DoOut each detach the OnComplete handler.
 */
using System;
using System.Collections.Generic;
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.Services;
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
    public class InOutViewModel : BaseViewModel
    {
        #region Init

        /// <summary>
        /// Parameters arrive as strings from navigation; the home screen's group sign-in passes
        /// none, so PersonId is empty there and the GPS-wait branch runs.
        /// </summary>
        public void Init(string PersonId, string Photo)
        {
            // hook into event
            GPSService.OnComplete += GPSService_OnComplete;

            // if a person id was provided
            if (!string.IsNullOrEmpty(PersonId))
            {
                // stop the GPS
                CurrentPosition = GPSService.Stop();
                // The can-execute lambdas read GotLocation each time they are queried, so setting
                // it to true a few lines below is enough to enable both commands.
                inCommand = new MvxCommand(DoIn, () => GotLocation);
                outCommand = new MvxCommand(DoOut, () => GotLocation);
                // get the employee and photo information
                var id = Convert.ToInt32(PersonId);
                Person = DataStore.Get<Person>(id);
                this.Photo = Photo;
                GotLocation = true;
            }
            else
            {
                inCommand = new MvxCommand(DoIn, () => GotLocation);
                outCommand = new MvxCommand(DoOut, () => GotLocation);
                GotLocation = false;
                // Gives SaveLogEvent and the view a non-null position before the first GPS fix
                // arrives.
                CurrentPosition = new Location();
            }
            // refresh
            this.RaisePropertyChanged(()=>GotLocation);
            this.RaisePropertyChanged(()=>CurrentPosition);
            this.RaisePropertyChanged(()=>Person);
        }

        /// <summary>
        /// GPSService.Stop returns the position it holds, so stopping here both ends tracking and
        /// captures the fix. RaiseCanExecuteChanged is needed because the commands depend on
        /// GotLocation and the view would not otherwise re-query them.
        /// </summary>
        void GPSService_OnComplete(object sender, EventArgs e)
        {
            // got the position
            GotLocation = true;
            // stop to get the latest location
            CurrentPosition = GPSService.Stop();
            // refresh
            inCommand.RaiseCanExecuteChanged();
            outCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged(() => GotLocation);
            this.RaisePropertyChanged(() => CurrentPosition);
        }

        public override void Home()
        {
            // clean up
            GPSService.OnComplete -= GPSService_OnComplete;
            // Detaching first keeps a later GPS fix from updating this screen after it has been
            // left.
            base.Home();
        }

        public Person Person { get; private set; }
        public string Photo { get; private set; }

        public Location CurrentPosition { get; set; }

        public double Zoom
        {
            get
            {
                var z = DataStore.Get<Setting>(x => x.Name == "Zoom");
                if (z != null)
                {
                    return Convert.ToDouble(z.Value);
                }
                else
                {
                    // With no "Zoom" setting row the map zoom is 10; a stored value such as "15"
                    // returns 15.0.
                    return 10;
                }
            }
        }

        public bool GotLocation { get; set; }
        
        #endregion

        #region Commands

        private MvxCommand inCommand;
        public IMvxCommand In { get { return inCommand; }}

        private MvxCommand outCommand;
        public IMvxCommand Out { get { return outCommand; } }
        
        #endregion

        #region Methods

        private void DoIn()
        {
            // clean up
            GPSService.OnComplete -= GPSService_OnComplete;
            // Person is set only when Init received a person id; the group flow leaves it null and
            // hands identification to the group PIN screen with the event code "IN".
            if (Person != null)
            {
                SaveLogEvent("IN", Person.Id, Photo);
            }
            else
            {
                var param = new Dictionary<string, string>() { { "code", "IN" } };
                ShowViewModel<EnterGroupPinViewModel>(param);
            }

        }

        private void DoOut()
        {
            // clean up
            GPSService.OnComplete -= GPSService_OnComplete;
            if (Person != null)
            {
                SaveLogEvent("OUT", Person.Id, Photo);
            }
            else
            {
                var param = new Dictionary<string, string>() { { "code", "OUT" } };
                ShowViewModel<EnterGroupPinViewModel>(param);
            }
           
        }

        private void SaveLogEvent(string code, int personId, string photo)
        {
            // The GPS field is latitude then longitude joined by a comma; for example, 51.5 and
            // -0.12 give "51.5,-0.12".
            bool success = DataStore.Insert(new LogEvent()
            {
                EventCode = code,
                PersonId = personId,
                LogDateTime = DateTime.Now,
                Photo = photo,
                GPS = CurrentPosition.Latitude + "," + CurrentPosition.Longitude
            });

            // A false result from Insert sends the user to FailedViewModel with no parameters;
            // nothing is retried.
            if (!success)
            {
                // could not create the log event
                ShowViewModel<FailedViewModel>();
            }
            else
            {
                // show success page with required params

                var param = new Dictionary<string, string>() {
                                {"code", code},
                                {"personid", personId.ToString()},
                                {"photo", photo},
                                {"location", CurrentPosition.Longitude + "," + CurrentPosition.Latitude}
                };
                // The success screen receives code, person id, photo and location as strings; here
                // location lists longitude first, giving "-0.12,51.5" for the same position.
                ShowViewModel<LogEventSuccessViewModel>(param);
            }
        }

        #endregion

    }
}
