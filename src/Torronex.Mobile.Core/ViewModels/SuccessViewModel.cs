/*
 * Confirmation screen whose OK command returns to the home view through Home.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
	public class SuccessViewModel
		:
			BaseViewModel
	{
        public IMvxCommand OK { get { return new MvxCommand(DoOK); } }

        private void DoOK()
        {
            Home();
        }
	}
}
