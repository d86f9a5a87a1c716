/*
 * Screen whose single OK command returns home through the base class's Home.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
    public class InvalidPinViewModel : BaseViewModel
    {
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
