/*
 * Backs the settings screen: Init loads seven named Setting rows from DataStore into fields, and
 * properties expose them with defaults when a row is absent. Editable properties write into those
 * same in-memory rows, and only the Save command persists them. A PIN check toggles Authenticated,
 * and Reset clears people, log events and the device registration, then shows a success or failure
 * screen.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using Torronex.Mobile.Core.Model;

namespace Torronex.Mobile.Core.ViewModels
{
	public class SettingsViewModel
		:
			BaseViewModel
	{
	    /// <summary>
	    /// Each field stays null until Init runs, or when no row with the matching Name exists; the
	    /// getters then fall back to defaults.
	    /// </summary>
	    Setting url;
        Setting deviceId;
        Setting catpureGPS;
	    Setting zoom;
	    Setting kiosk;
	    Setting cameraRotation;
	    Setting singleSignIn;
	    bool authenticated;

		/// <summary>
		/// Must run before any property is read or set; each lookup matches the Name column
		/// exactly, including the CatpureGPS spelling.
		/// </summary>
		public void Init ()
		{
		    url = DataStore.Get<Setting> (x => x.Name == "Url");
            deviceId = DataStore.Get<Setting> (x => x.Name == "DeviceId");
            catpureGPS = DataStore.Get<Setting> (x => x.Name == "CatpureGPS");
		    zoom = DataStore.Get<Setting> (x => x.Name == "Zoom");
		    kiosk = DataStore.Get<Setting> (x => x.Name == "Kiosk");
            cameraRotation = DataStore.Get<Setting>(x => x.Name == "CameraRotation");
            singleSignIn = DataStore.Get<Setting>(x => x.Name == "SingleSignIn");
		}

        public string DeviceID
        {
            get { return deviceId == null ? "unregistered" : deviceId.Value; }
        }

        public string Url
        {
            get { return url == null ? string.Empty : url.Value; }
        }

	    public bool CatpureGPS
	    {
            // Values are stored as strings: setting true stores "True", which Convert.ToBoolean
            // reads back; a missing row reads as false.
            get { return catpureGPS == null ? false : Convert.ToBoolean(catpureGPS.Value); }
            set { catpureGPS.Value = value.ToString();}
	    }

	    public Double Zoom
	    {
	        get { return zoom == null ? 10 : Convert.ToDouble(zoom.Value); }
            set { zoom.Value = value.ToString(); }
	    }

	    public bool Kiosk
	    {
            get { return kiosk == null ? false : Convert.ToBoolean(kiosk.Value); }
            set { kiosk.Value = value.ToString(); } 
	    }
	    
        public bool SignSignIn
	    {
	        get
	        {
	            return singleSignIn == null ? false : Convert.ToBoolean(singleSignIn.Value);
	        }
            set
            {
                singleSignIn.Value = value.ToString();
            } 
	    }

        public string CameraRotation
        {
            // A missing CameraRotation row reads as "0".
            get { return cameraRotation == null ? "0" : cameraRotation.Value; }
            set { cameraRotation.Value = value; } 
        }

        public bool Authenticated
        {
            get { return authenticated; }
            // Raises both notifications because NotAuthenticated is derived from this value;
            // assigning the current value raises nothing.
            private set
            {
                if (authenticated != value)
                {
                    authenticated = value;
                    RaisePropertyChanged(() => Authenticated);
                    RaisePropertyChanged(() => NotAuthenticated);
                }
            }
        }

        public bool NotAuthenticated
        {
            get { return !Authenticated; }
        }

        public string PIN { get; set; }

        /// <summary>
        /// Each access builds a new MvxCommand around the private handler.
        /// </summary>
        public IMvxCommand Reset { get { return new MvxCommand(DoReset); } }
        public IMvxCommand Save { get { return new MvxCommand(DoSave); } }
        public IMvxCommand Authenticate { get { return new MvxCommand(DoAuthenticate); } }

	    private void DoAuthenticate()
	    {
	        // Authenticated becomes true only when PIN equals a fixed string; any other value,
	        // including null, makes it false.
	        Authenticated = PIN == "1729";
	    }

        private void DoReset()
        {
            // The predicate x.Id == x.Id holds for every row, so all Person and LogEvent rows are
            // targeted. The nested ifs stop at the first delete that returns false, leave the
            // later deletes unattempted and show FailedViewModel. Only the DeviceId setting is
            // removed, so DeviceID reads "unregistered" after the next Init.
            if (DataStore.Delete<Person>(x => x.Id == x.Id))
                if (DataStore.Delete<LogEvent>(x => x.Id == x.Id))
                    if (DataStore.Delete<Setting>(x => x.Name == "DeviceId"))
                    {
                        ShowViewModel<SuccessViewModel> ();
                        return;
                    }
            
            ShowViewModel<FailedViewModel>();
        }

        private void DoSave()
        {
                // Persists the five editable settings in this order and stops at the first Update
                // that returns false, so settings already written stay saved; Url and DeviceId are
                // never written here.
                if (DataStore.Update<Setting>(catpureGPS)) 
                    if (DataStore.Update<Setting>(kiosk)) 
                        if (DataStore.Update<Setting>(singleSignIn))
                            if (DataStore.Update<Setting>(cameraRotation))
                                if (DataStore.Update<Setting>(zoom))
                                {
                                    ShowViewModel<SuccessViewModel>();
                                    return;
                                }
            
            ShowViewModel<FailedViewModel>();
        }
	}
}
