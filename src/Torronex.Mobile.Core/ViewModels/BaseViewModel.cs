/*
 * Gives view models access to services resolved from the Mvx container, a cached kiosk flag, and
 * Home navigation that depends on the kiosk and GPS settings.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using BradaLix.API.Interfaces;
using Torronex.Mobile.Core.Services;
using Torronex.Mobile.Core.Model;
using Torronex.Mobile.Core.Sync;

namespace Torronex.Mobile.Core.ViewModels
{
	public class BaseViewModel : MvxViewModel
	{


		/// <summary>
		/// Resolved again on every access, not cached.
		/// </summary>
		protected IRepository DataStore { get { return Mvx.Resolve<IRepository> (); } }



		internal IGPSService GPSService { get { return Mvx.Resolve<IGPSService> (); } }

		internal IImageService ImageService { get { return Mvx.Resolve<IImageService> (); } }

		internal INFC NFC { get { return Mvx.Resolve<INFC> (); } }

		internal IBiometricService Biometrics { get { return Mvx.Resolve<IBiometricService> (); } }

		Setting kiosk;

		/// <summary>
		/// Returns null when resolution throws, so callers must check for null.
		/// </summary>
		internal ILaunchUrlService LaunchService 
		{ 
			get 
			{
				try
				{
					return Mvx.Resolve<ILaunchUrlService> (); 
				}
				catch
				{
				}
				return null;
			}
		}

		internal ISettings Settings { get { return Mvx.Resolve<ISettings> (); } }

		internal ISynchroniser Synchroniser { get { return Mvx.Resolve<ISynchroniser> (); } }



		public bool Kiosk {

			get {
				// The setting is read once per view model, so later changes are not seen through
				// this property.
				if (kiosk == null) {
					kiosk = this.DataStore.Get<Setting> (x => x.Name == "Kiosk");

				}

				return kiosk.Value==true.ToString();
			}
		}

		public virtual void Home()
		{

			// Home reads Kiosk fresh rather than using the cached field, and bool.Parse throws on
			// anything other than a true or false string.
			var setting = DataStore.Get<Setting> (x => x.Name == "Kiosk");
			if (bool.Parse (setting.Value)) 
			{
				// GPS starts only when this setting equals true.ToString(), which is "True".
				var s = DataStore.Get<Setting> (x => x.Name == "CatpureGPS"); 
				if (s.Value == true.ToString()) 
				{
					this.GPSService.Start ();
				}

				ShowViewModel<EnterPinViewModel> ();
			}
			else
			{
				ShowViewModel<HomeViewModel>();
			}


	


		}


	}
}
