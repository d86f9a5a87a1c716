/*
 * Holds what the screen after a logged event shows. Init takes the navigation parameters as
 * strings and loads the person from the data store by numeric id. The OK command goes back to the
 * home screen.
 */
using System;
using Torronex.Mobile.Core.Model;
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
    public class LogEventSuccessViewModel : BaseViewModel
    {
        #region Init

        public void Init(string code, string personid, string photo, string location)
        {
            Code = code;
            // Convert.ToInt32 throws FormatException on a non-numeric id and gives 0 for null; for
            // example, "42" loads the Person with id 42.
            Person = DataStore.Get<Person>(Convert.ToInt32(personid));
            Photo = photo;
            Location = location;
        }

        #endregion

        #region Properties

        public string Code { get; private set; }

        public Person Person { get; private set; }

        public string Photo { get; private set; }

        public string Location { get; private set; }

        #endregion

        #region Commands

        public IMvxCommand OK
        {
            get { return new MvxCommand(DoOK); }
        }

        #endregion

        #region Methods

        private void DoOK()
        {
            Home();
        }

        #endregion
    }
}
