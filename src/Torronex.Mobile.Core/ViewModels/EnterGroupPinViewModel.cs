/*
 * Builds a group of people one PIN at a time, then records a log event for each of them. PINs
 * arrive either from keypad commands that append digits to Pin or from NFC tags passed to SetPin.
 * DoAddPin looks the PIN up in DataStore and appends the match to the people list, which DoGo
 * later walks. Init must run first, since it stores the event code and subscribes to NFC; Home and
 * DoGo unsubscribe again. Feedback reaches the view only through the OnPinAdded, OnClear and
 * OnPinError events.
 */
using System;
using Torronex.Mobile.Core.Model;
using Cirrious.MvvmCross.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace Torronex.Mobile.Core.ViewModels
{
	public class EnterGroupPinViewModel : BaseViewModel
	{
		#region Members

		/// <summary>
		/// Group members in the order they were added; a PIN already matching someone here is
		/// refused, so each person appears at most once.
		/// </summary>
		List<Person> people = new List<Person>();

		private string code = string.Empty;

		private string pin = string.Empty;

		private Person lastAdded;

		#endregion
		#region Constructor.

		public EnterGroupPinViewModel()
		{
			
		}

		#endregion
		#region Initialise

		/// <summary>
		/// The code is kept as given and copied into the EventCode of every LogEvent written by
		/// DoGo.
		/// </summary>
		public void Init(string code)
		{
			this.code = code;
			// Start to read any NFC tags
			NFC.OnReadTag += NFC_OnReadTag;
			NFC.Start();
		}

		void NFC_OnReadTag(string tag)
		{
			SetPin(tag);
		}

		/// <summary>
		/// Detaching the handler before leaving stops later tag reads from adding people to this
		/// group.
		/// </summary>
		public override void Home()
		{
			// Stop listening to NFC
			NFC.OnReadTag -= NFC_OnReadTag;
			NFC.Stop();
			base.Home();
		}

		#endregion
		#region Properties on ViewModel

		public int Count
		{
			get
			{
				return people.Count;
			}
		}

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

		public Person LastAdded
		{
			get
			{
				return this.lastAdded;
			}
		}

		/// <summary>
		/// Fetched from ImageService on each read rather than cached, so it follows lastAdded; null
		/// before anyone is added or after SetPin resets lastAdded.
		/// </summary>
		public byte[] Photo
		{
			get
			{
				if (lastAdded != null)
				{
					return ImageService.GetPhoto(lastAdded.PhotoPath);
				}
				else
				{
					return null;
				}
			}
		}

		public string Code
		{
			get
			{
				return this.code;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Used by the NFC handler: a tag value replaces the whole PIN rather than appending to it,
		/// and the lookup runs at once without the AddPin command.
		/// </summary>
		public void SetPin(string pin)
		{
			Pin = pin;
			lastAdded = null;
			DoAddPin();
		}

		/// <summary>
		/// Performs the add pin process
		/// </summary>
		public async void DoAddPin()
		{
			// Find a person with the pin entered
			var person = people.Where(x => x.Pin == pin).FirstOrDefault();
			// Null here means the PIN is not yet in the group; a PIN already in the group takes
			// the else branch and raises OnPinError instead of being added twice.
			if (person == null)
			{
				// Check the main database for a Person with that Pin
				var newPerson = DataStore.Get<Person>(x => x.Pin == pin);
				// A PIN unknown to DataStore also ends in OnPinError, so the view cannot tell an
				// unknown PIN from a duplicate.
				if (newPerson != null)
				{
					// Add the person to the group
					people.Add(newPerson);

					// Update caption on screen
					RaisePropertyChanged("Count");

					// We are done, clear the pin so they can Log in/Log out
					Pin = string.Empty;
					this.lastAdded = newPerson;

					RaisePropertyChanged("LastAdded");
					RaisePropertyChanged("Photo");

					// Show the Message
					if (this.OnPinAdded != null)
					{
						this.OnPinAdded(null, null);
					}

					// Delay for a bit
					await Task.Delay(3000);
					
					// Clear the Message
					if (this.OnClear != null)
					{
						// Because DoAddPin is async void, this runs three seconds after OnPinAdded
						// with no caller waiting on it; handlers get a null sender and null
						// arguments.
						this.OnClear(null, null);
					}
				}
				else
				{
					// Show Error message
					if (this.OnPinError != null)
					{
						this.OnPinError(null, null);
					}
				}
			}
			else
			{
				// Show Error message
				if (this.OnPinError != null)
				{
					this.OnPinError(null, null);
				}
			}
		}

		#endregion
		#region Command Properties
		
		public IMvxCommand AddPin
		{
			get
			{
				return new MvxCommand(() => this.DoAddPin());
			}
		}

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
		
		/// <summary>
		/// Removes the last digit, e.g. "123" becomes "12"; on an empty PIN it does nothing, so
		/// Substring never gets a negative length.
		/// </summary>
		private void DoDelete()
		{
			if (this.Pin.Length > 0)
			{
				this.Pin = this.Pin.Substring(0, this.Pin.Length - 1);
			}
		}
		
		private void DoPressZero()
		{
			this.Pin += "0";
		}
		
		private void DoPressOne()
		{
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
		/// Records a log event with the current location for every
		/// person added to the group.
		/// </summary>
		private void DoGo()
		{
			// Get the GPS
			var location = GPSService.Stop();
			// Stop listening to NFC
			NFC.OnReadTag -= NFC_OnReadTag;
			NFC.Stop();

			var failed = false;
			// An empty group writes nothing and leaves failed false, so DoGo with nobody added
			// still shows SuccessViewModel.
			foreach(var person in people)
			{
				// GPS is stored as latitude and longitude joined by a comma, e.g. 51.5 and -0.12
				// give "51.5,-0.12"; each event shares the code, location and Photo "None", while
				// LogDateTime is taken per insert.
				if (!DataStore.Insert(new LogEvent() { EventCode = code, PersonId = person.Id, LogDateTime = DateTime.Now, Photo = "None", GPS = location.Latitude.ToString() + "," + location.Longitude.ToString() } ))
				{
					failed = true;
				}
			}
			if (failed)
			{
				ShowViewModel<FailedViewModel>();
			}
			else
			{
				ShowViewModel<SuccessViewModel>();
			}
		}
		#endregion

		#region Events

		public event EventHandler OnPinAdded;

		public event EventHandler OnClear;

		public event EventHandler OnPinError;

		#endregion
	}
}
