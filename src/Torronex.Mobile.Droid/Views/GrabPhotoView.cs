/*
 * Shows a front-camera preview on a surface and takes one picture on a button press or a screen
 * touch. The JPEG bytes go to ImageService.SavePhoto together with the rotation from the view
 * model. The camera is opened in SurfaceCreated and released in SurfaceDestroyed. The
 * takingPicture flag stops the button and touch paths from firing again until a new surface
 * restarts the preview.
 */
namespace Torronex.Mobile.Droid.Views
{
	using System;

	using Android.App;
	using Android.Hardware;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;
	using Android.Widget;

	using Cirrious.CrossCore;
	using Cirrious.MvvmCross.Droid.Views;

	using Torronex.Mobile.Core.Services;
	using Torronex.Mobile.Core.ViewModels;
	using Torronex.Mobile.Services;

	/// <summary>
	/// Handles the surface, face-detection and picture callbacks in the activity itself, so the
	/// camera's lifetime follows the surface's.
	/// </summary>
	[Activity(NoHistory = false)]
	public class GrabPhotoView : MvxActivity, Camera.IFaceDetectionListener, ISurfaceHolderCallback, Camera.IPictureCallback
	{
		private ImageService service;

		private SurfaceView surface;

		private Camera camera;

		private int rotation;

		private bool supportsFaceDetection = false;

		private bool takingPicture = false;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.service = (ImageService)Mvx.Resolve<IImageService>();

			// The rotation is read before the surface exists, so it is ready both for the preview
			// orientation and for saving the photo.
			this.rotation = ((GrabPhotoViewModel)this.ViewModel).Rotation;

			this.SetContentView(Resource.Layout.GrabPhoto);

			this.surface = this.FindViewById<SurfaceView>(Resource.Id.surface);
			this.surface.Holder.AddCallback(this);

			Button take = this.FindViewById<Button>(Resource.Id.take);
			take.Click += this.take_Click;
		}

		private void take_Click(object sender, EventArgs e)
		{
			// The guard skips presses while there is no camera or a picture is already in
			// progress.
			if (this.camera != null && !this.takingPicture)
			{
				this.takingPicture = true;
				this.camera.TakePicture(null, null, this);
			}
		}

		public override void OnBackPressed()
		{
			((BaseViewModel)this.ViewModel).Home();
		}

		/// <summary>
		/// Checks every camera index and opens the front-facing one. The result is null when no
		/// front-facing camera exists or Open throws, because the exception is swallowed.
		/// </summary>
		private Camera GetFrontCamera()
		{
			Camera cam = null;
			var camInfo = new Camera.CameraInfo();
			var cameraCount = Camera.NumberOfCameras;
			for (var camIdx = 0; camIdx < cameraCount; camIdx++)
			{
				Camera.GetCameraInfo(camIdx, camInfo);
				if (camInfo.Facing == CameraFacing.Front)
				{
					try
					{
						cam = Camera.Open(camIdx);
					}
					catch (Exception)
					{
					}
				}
			}
			return cam;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down && this.camera != null && !this.takingPicture)
			{
				this.takingPicture = true;
				this.camera.TakePicture(null, null, this);
			}

			return base.OnTouchEvent(e);
		}

		/// <summary>
		/// Any face with a score above 60 triggers a picture. Exceptions are swallowed, so a
		/// failing TakePicture call does not crash the callback.
		/// </summary>
		public void OnFaceDetection(Camera.Face[] faces, Camera camera)
		{
			try
			{
				foreach (Camera.Face face in faces)
				{
					if (face.Score > 60)
					{
						camera.TakePicture(null, null, this);
					}
				}
			}
			catch
			{
			}
		}

		#region -- surface change events --

		public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
		{
		}

		public void SurfaceCreated(ISurfaceHolder holder)
		{
			// A null camera leaves the preview blank, and the take and touch handlers then do
			// nothing.
			this.camera = this.GetFrontCamera();
			if (this.camera != null)
			{
				this.camera.SetPreviewDisplay(holder);
				this.camera.SetDisplayOrientation(this.rotation);
				this.camera.StartPreview();
				// The flag is cleared only once a new preview is running.
				this.takingPicture = false;
			}
		}

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
			if (this.camera != null)
			{
				this.camera.Release();
			}
			// Setting the field to null after Release makes the button and touch guards skip the
			// dead camera.
			this.camera = null;
		}

		/// <summary>
		/// The camera is passed as the JPEG callback of TakePicture, so data holds the JPEG bytes.
		/// The preview is stopped and takingPicture stays true, so no further shot is taken until
		/// the surface is recreated.
		/// </summary>
		public void OnPictureTaken(byte[] data, Camera camera)
		{
			camera.StopPreview();
			this.service.SavePhoto(data, this.rotation);
		}

		#endregion
	}
}
