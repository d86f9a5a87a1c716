/*
 * Backs the screen shown when a group log insert fails; its OK command only calls Home, leaving
 * navigation to the base view model.
 */
using Torronex.Mobile.Core.Model;
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
	public class FailedViewModel : BaseViewModel
	{
		#region Constructor.
		
		public FailedViewModel()
		{
		}
		
		#endregion
		#region Command Properties

		public IMvxCommand OK
		{
			get
			{
				return new MvxCommand(() => this.DoOK());
			}
		}
		
		#endregion
		#region Actions
		
		private void DoOK()
		{
			Home();
		}
		
		#endregion
	}
}
