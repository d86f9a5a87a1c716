/*
 * Verifies one person biometrically and then navigates. Init loads the person and subscribes
 * before starting the scan. Completion unsubscribes and opens photo capture with the PersonId if
 * verified, otherwise the failure screen.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Torronex.Mobile.Core.Sync;
using Torronex.API.Model;
using Torronex.Mobile.Core.Services;

namespace Torronex.Mobile.Core.ViewModels
{
	public class BiometricViewModel:BaseViewModel
	{
		public Model.Person Person { get; private set; }


		public void Init(string PersonId)
		{


			// PersonId must be a numeric string, or Convert throws.
			var id = Convert.ToInt32 (PersonId);

			// Person can be null here, and DoFinished then shows FailedViewModel.
			Person = DataStore.Get<Model.Person> (id);

			Biometrics.OnCompleted += Biometrics_OnCompleted;

			Biometrics.Start (Person);
		}

		void Biometrics_OnCompleted (bool result)
		{
			// Unsubscribing first means each Init navigates at most once.
			Biometrics.OnCompleted -= Biometrics_OnCompleted;

			DoFinished(result);
		}

		public override void Home()
		{
			// Leaving early unsubscribes, so a late completion cannot navigate away from Home.
			Biometrics.OnCompleted -= Biometrics_OnCompleted;
			base.Home();
		}

		void DoFinished(bool verified)
		{
			if (Person != null) 
			{
				if (verified) 
				{
					var Parameters = new Dictionary<string, string> ();
					Parameters.Add ("PersonId", Person.Id.ToString ());
					ShowViewModel<GrabPhotoViewModel> (Parameters);


				} 
				else 
				{
					ShowViewModel<FailedViewModel> ();
				}
			} 
			else 
			{
				ShowViewModel<FailedViewModel>();
			}

		}


	}
}
