/*
 * Handles single-person PIN entry, taking digits from keypad commands or a whole PIN from an NFC
 * tag. DoGo looks the PIN up in DataStore and navigates to the biometric or photo screen with the
 * PersonId, or to InvalidPinViewModel when nothing matches; one fixed PIN opens Settings instead.
 * Init must run to subscribe to NFC and, in kiosk mode, start the Synchroniser, which DoGo stops
 * again.
 */
using Cirrious.MvvmCross.ViewModels;
using Torronex.Mobile.Core.Model;
using System.Collections.Generic;

namespace Torronex.Mobile.Core.ViewModels
{
	public class EnterPinViewModel : BaseViewModel
	{
		#region Constructor.

		public EnterPinViewModel()
		{
		}

		#endregion
		string pin = string.Empty;


		#region Initialise

		public void Init()
		{
			// Start to read any NFC tags
			NFC.OnReadTag += NFC_OnReadTag;
			NFC.Start();
			if (Kiosk)
			{
				// Start the database synch process
				Synchroniser.Start();
			}
		}

		/// <summary>
		/// The handler is removed before SetPin so a second tag read during navigation cannot run
		/// DoGo again.
		/// </summary>
		void NFC_OnReadTag(string tag)
		{
			// Stop listening to NFC.
			NFC.OnReadTag -= NFC_OnReadTag;
			SetPin(tag);
			NFC.Stop();
			
		}

		public override void Home()
		{
			// Stop listening to NFC.
			NFC.OnReadTag -= NFC_OnReadTag;
			NFC.Stop();
			base.Home();
		}

		#endregion
		#region Properties on ViewModel

		public string Pin
		{
			get
			{
				return pin;
			}
			private set
			{
				pin = value;
				RaisePropertyChanged("Pin");
			}
		}

		#endregion
		#region Methods
		
		/// <summary>
		/// Sets the pin to the value passed from NFC broadcast
		/// </summary>
		/// <param name="pin">Pin.</param>
		public void SetPin(string pin)
		{
			Pin = pin;
			// There is no confirm step: setting the PIN immediately runs the lookup and navigation
			// in DoGo.
			Go.Execute();

			
		}
		#endregion
		#region Command Properties
		
		public IMvxCommand Go
		{
			get
			{
				return new MvxCommand(() => this.DoGo());
			}
		}
		
		public IMvxCommand Delete
		{
			get
			{
				return new MvxCommand(() => this.DoDelete());
			}
		}
		
		public IMvxCommand PressOne
		{
			get
			{
				return new MvxCommand(() => this.DoPressOne());
			}
		}
		
		public IMvxCommand PressTwo
		{
			get
			{
				return new MvxCommand(() => this.DoPressTwo());
			}
		}
		
		public IMvxCommand PressThree
		{
			get
			{
				return new MvxCommand(() => this.DoPressThree());
			}
		}
		
		public IMvxCommand PressFour
		{
			get
			{
				return new MvxCommand(() => this.DoPressFour());
			}
		}
		
		public IMvxCommand PressFive
		{
			get
			{
				return new MvxCommand(() => this.DoPressFive());
			}
		}
		
		public IMvxCommand PressSix
		{
			get
			{
				return new MvxCommand(() => this.DoPressSix());
			}
		}
		
		public IMvxCommand PressSeven
		{
			get
			{
				return new MvxCommand(() => this.DoPressSeven());
			}
		}
		
		public IMvxCommand PressEight
		{
			get
			{
				return new MvxCommand(() => this.DoPressEight());
			}
		}
		
		public IMvxCommand PressNine
		{
			get
			{
				return new MvxCommand(() => this.DoPressNine());
			}
		}
		
		public IMvxCommand PressZero
		{
			get
			{
				return new MvxCommand(() => this.DoPressZero());
			}
		}
		
		
		#endregion
		#region Actions
		
		private void DoDelete()
		{
			if (this.Pin.Length > 0)
			{
				// Drops the last digit, e.g. "123" becomes "12"; an empty PIN is left unchanged.
				this.Pin = this.Pin.Substring(0, Pin.Length - 1);
			}
		}
		
		
		private void DoPressZero()
		{
			this.Pin += "0";
		}
		
		private void DoPressOne()
		{
			// Digits append through the Pin setter, which raises the Pin change for the bound
			// display.
			this.Pin += "1";
		}
		
		private void DoPressTwo()
		{
			this.Pin += "2";
		}
		
		private void DoPressThree()
		{
			this.Pin += "3";
		}
		
		private void DoPressFour()
		{
			this.Pin += "4";
		}
		
		private void DoPressFive()
		{
			this.Pin += "5";
		}
		
		private void DoPressSix()
		{
			this.Pin += "6";
		}
		
		private void DoPressSeven()
		{
			this.Pin += "7";
		}
		
		private void DoPressEight()
		{
			this.Pin += "8";
		}
		
		private void DoPressNine()
		{
			this.Pin += "9";
		}
		
		/// <summary>
		/// Attempts to go to the next page after finding
		/// the person based on the pin entered.
		/// </summary>
		private void DoGo()
		{
			// Synchronisation runs only while this screen waits for input in kiosk mode, and it is
			// stopped before any of the navigation below.
			if (Kiosk)
			{
				Synchroniser.Stop();
			}
			// Unsubscribing here also covers the keypad path, so no tag can re-enter DoGo once it
			// has started.
			NFC.OnReadTag -= NFC_OnReadTag;
			// This exact PIN opens Settings before any DataStore lookup, so it works even with no
			// matching Person.
			if (Pin == "17290000000000")
			{
				// Show the Settings screen
				this.ShowViewModel<SettingsViewModel>();
			}
			else
			{

				var person = DataStore.Get<Person>(x => x.Pin == Pin);
				if (person != null)
				{
					// The next screen receives the id as a string under the key PersonId;
					// GrabPhotoViewModel.Init converts it back with Convert.ToInt32.
					var parameters = new Dictionary<string, string>();
					parameters.Add("PersonId", person.Id.ToString());

					if (Biometrics.IsSupported)
					{
						ShowViewModel<BiometricViewModel>(parameters);
					}
					else
					{
						ShowViewModel<GrabPhotoViewModel>(parameters);
					}
				}
				else
				{
					ShowViewModel<InvalidPinViewModel>();
				}
			}
		}
		#endregion
	}
}
