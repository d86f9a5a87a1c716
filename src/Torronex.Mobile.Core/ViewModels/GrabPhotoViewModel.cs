/*
 * Takes a photo of the person chosen on the PIN screen, then moves to InOutViewModel with the
 * PersonId and the photo path. When photos or a camera are unavailable, it skips capture and
 * passes "None" as the photo.
 */
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using System;
using Torronex.Mobile.Core.Model;

namespace Torronex.Mobile.Core.ViewModels
{
	public class GrabPhotoViewModel : BaseViewModel
	{
		#region Methods

		int personId;

		public void Init(string PersonId)
		{
			// Grab the person Id
			this.personId = Convert.ToInt32(PersonId);
			if (ImageService.PhotosSupported  && ImageService.IsCameraAvailable)
			{
				ImageService.OnTookPhoto += ImageService_OnTookPhoto;
				this.DoGrabPhoto();
			}
			else
			{
				this.NavigateToNext("None");
			}
		}

		void ImageService_OnTookPhoto(string path)
		{
			// Unsubscribing first means a later photo event does not navigate again.
			ImageService.OnTookPhoto -= ImageService_OnTookPhoto;
			this.NavigateToNext(path);
		}

		public override void Home()
		{
			ImageService.OnTookPhoto -= ImageService_OnTookPhoto;
			base.Home();
		}

		void DoGrabPhoto()
		{
			ImageService.TakePhoto();
		}

		private void NavigateToNext(string photo)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("PersonId", personId.ToString());
			parameters.Add("Photo", photo);
			this.ShowViewModel<InOutViewModel>(parameters);
		}

		#endregion
		#region Action Properties
		
		public int Rotation
		{
			get
			{
				// The CameraRotation setting must hold an integer string, e.g. "90" gives 90;
				// int.Parse throws otherwise.
				return int.Parse(DataStore.Get<Setting>(x => x.Name == "CameraRotation").Value);
			}
		}

		#endregion
	}
}
