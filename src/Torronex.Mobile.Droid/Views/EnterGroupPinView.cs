/*
 * Runs the screen for entering group PINs, which can come from the on-screen keypad, the hardware
 * number keys, a barcode scan or NFC, and gives sound and toast feedback on each result. OnCreate
 * starts in keypad mode and sets up the scanner, a two-stream sound pool and the view-model event
 * handlers. scan_Click switches to the scanner layout and passes any non-blank scan text to
 * ViewModel.SetPin. keypad_Click switches back and cancels the pending scan. The NFC helper gets
 * this activity as TopActivity before Init, and its Resume, Pause and ProcessData calls follow the
 * activity lifecycle.
 */
namespace Torronex.Mobile.Droid.Views
{
	using System;

	using Android.App;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;
	using Android.Widget;

	using Cirrious.CrossCore;
	using Cirrious.MvvmCross.Droid.Views;

	using Torronex.Mobile.Core.Services;
	using Torronex.Mobile.Core.ViewModels;
	using Torronex.Mobile.Services;

    using ZXing;
    using ZXing.Mobile;

    [Activity(NoHistory = false)]
	public class EnterGroupPinView : MvxActivity
	{
		private LinearLayout pinLayout;

		private LinearLayout scannerLayout;

		private NFC nfc;

		private MobileBarcodeScanner scanner;

		private Android.Media.SoundPool soundPool;

		private int oksound, failsound;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Android only accepts a window feature request before any content is added, so this
			// call must stay ahead of SetContentView.
			this.RequestWindowFeature(WindowFeatures.CustomTitle);

			this.SetContentView(Resource.Layout.EnterGroup);
			// The custom title layout can only be set once the content view exists and the feature
			// has been requested.
			this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);

			this.pinLayout = this.FindViewById<LinearLayout>(Resource.Id.pinLayout);
			this.scannerLayout = this.FindViewById<LinearLayout>(Resource.Id.scannerLayout);

			// The activity opens in keypad mode, and the scanner layout stays gone until the scan
			// button is pressed.
			this.pinLayout.Visibility = ViewStates.Visible;
			this.scannerLayout.Visibility = ViewStates.Gone;

			ImageButton scan = this.FindViewById<ImageButton>(Resource.Id.scan);
			scan.Click += this.scan_Click;

			this.scanner = new MobileBarcodeScanner(this);

			// Two streams let the success and failure sounds overlap instead of one cutting off
			// the other.
			this.soundPool = new Android.Media.SoundPool(maxStreams: 2, streamType: Android.Media.Stream.Music, srcQuality: 0);

			// Load returns sound IDs for later Play calls. Loading is asynchronous, so a Play
			// before loading finishes may make no sound.
			this.oksound = this.soundPool.Load(context: this, resId: Resource.Raw.add, priority: 1);
			this.failsound = this.soundPool.Load(context: this, resId: Resource.Raw.pinerror, priority: 1);

			// Each added PIN plays the success sound and shows a long toast at the top of the
			// screen with the last added entry's photo, name and PIN.
			this.ViewModel.OnPinAdded += (s, e) =>
			{
				this.soundPool.Play(this.oksound, 1f, 1f, 1, 0, 1f);

				LayoutInflater layoutInflater = this.LayoutInflater;
				View toastlayout = layoutInflater.Inflate(Resource.Layout.ToastView, this.FindViewById<ViewGroup>(Resource.Id.toast_layout));
				ImageView image = toastlayout.FindViewById<ImageView>(Resource.Id.image);
				TextView name = toastlayout.FindViewById<TextView>(Resource.Id.name);
				TextView pin = toastlayout.FindViewById<TextView>(Resource.Id.pin);

				// With no photo bytes the image view keeps whatever the toast layout gives it.
				if (this.ViewModel.Photo != null)
				{
					var bmp = Android.Graphics.BitmapFactory.DecodeByteArray(
						this.ViewModel.Photo,
						0,
						this.ViewModel.Photo.Length);
					image.SetImageBitmap(bmp);
				}

				name.Text = this.ViewModel.LastAdded.Name;
				pin.Text = this.ViewModel.LastAdded.Pin;

				// A custom-view toast is built from the inflated layout rather than from
				// Toast.MakeText, so it can show the image and both text fields.
				var toast = new Toast(this.ApplicationContext);
				toast.SetGravity(GravityFlags.Top, 0, 0);
				toast.Duration = ToastLength.Long;
				toast.View = toastlayout;
				toast.Show();
			};

			this.ViewModel.OnPinError += (s, e) =>
			{
				this.soundPool.Play(this.failsound, 1f, 1f, 1, 0, 1f);
			};

			this.ViewModel.OnClear += (s, e) =>
			{
            };

			// TopActivity is assigned before the helper is resolved and Init is called, so it
			// already points at this activity during Init.
			Services.NFC.TopActivity = this;
			this.nfc = (NFC)Mvx.Resolve<INFC>();
			this.nfc.Init();
		}

		protected override void OnDestroy()
		{
			// The pool is released before the base teardown, and its sound IDs cannot be played
			// after this.
			this.soundPool.Release();
			base.OnDestroy();
		}

		/// <summary>
		/// Each press inflates a fresh overlay, so the click handlers below attach to new buttons
		/// and do not pile up on old ones.
		/// </summary>
		private async void scan_Click(object sender, EventArgs e)
		{
			this.scannerLayout.Visibility = ViewStates.Visible;
			this.pinLayout.Visibility = ViewStates.Gone;

			View customOverlay = LayoutInflater.FromContext(this).Inflate(Resource.Layout.Scan, null);
			this.scanner.UseCustomOverlay = true;

			//get the button in the custom layout and attach a click handler

			ImageButton keypad = customOverlay.FindViewById<ImageButton>(Resource.Id.keypad);
			keypad.Click += this.keypad_Click;

            Button torchButton = customOverlay.FindViewById<Button>(Resource.Id.torch);
            torchButton.Click += (s, arg) =>
            {
                this.scanner.ToggleTorch();
            };

			Button manual = customOverlay.FindViewById<Button>(Resource.Id.manual);
			manual.Click += (s1, e1) =>
			{
				// The manual button runs the view model's Go command while the scanner is still
				// showing.
				this.ViewModel.Go.Execute(null);
			};

			//now set this custom view as the overlay
			this.scanner.CustomOverlay = customOverlay;

			//start scanning with your customized overlay and get the results
			Result scanResult = await this.scanner.Scan();

			//do processing as normal
			if (scanResult != null && !string.IsNullOrWhiteSpace(scanResult.Text))
			{
				// A null or blank result, for example after keypad_Click cancels the scan, leaves
				// the PIN untouched.
				this.ViewModel.SetPin(scanResult.Text);
			}
		}

		private void keypad_Click(object sender, EventArgs e)
		{
			this.scannerLayout.Visibility = ViewStates.Gone;
			this.pinLayout.Visibility = ViewStates.Visible;

			// Cancel ends the pending Scan awaited in scan_Click.
			this.scanner.Cancel();
		}

		/// <summary>
		/// Hides the base property with a typed version. The cast throws if the bound view model is
		/// of another type.
		/// </summary>
		public new EnterGroupPinViewModel ViewModel
		{
			get
			{
				return (EnterGroupPinViewModel)base.ViewModel;
			}
		}

		// Enable foreground dispatch to catch NDEF discovered intents
		protected override void OnResume()
		{
			base.OnResume();
			this.nfc.Resume();
		}

		// Disable foreground dispatch when application is paused
		protected override void OnPause()
		{
			this.nfc.Pause();
			base.OnPause();
		}

		// The system invokes this method when an NDEF message is discovered through foreground dispatch from an application that's in the foreground.
		protected override void OnNewIntent(Android.Content.Intent intent)
		{
			base.OnNewIntent(intent);
			this.nfc.ProcessData(intent);
		}

		public override void OnBackPressed()
		{
			// Back does not finish the activity. It asks the view model to navigate home.
			this.ViewModel.Home();
		}

		/// <summary>
		/// Maps hardware keys to keypad commands. For example, key 7 runs PressSeven and returns
		/// true, so the event is consumed, and Del runs AddPin. Any other key falls through to the
		/// base handling.
		/// </summary>
		public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			var vm = this.ViewModel;
			switch (keyCode)
			{
				case Keycode.Num0:
					vm.PressZero.Execute(null);
					return true;
				case Keycode.Num1:
					vm.PressOne.Execute(null);
					return true;
				case Keycode.Num2:
					vm.PressTwo.Execute(null);
					return true;
				case Keycode.Num3:
					vm.PressThree.Execute(null);
					return true;
				case Keycode.Num4:
					vm.PressFour.Execute(null);
					return true;
				case Keycode.Num5:
					vm.PressFive.Execute(null);
					return true;
				case Keycode.Num6:
					vm.PressSix.Execute(null);
					return true;
				case Keycode.Num7:
					vm.PressSeven.Execute(null);
					return true;
				case Keycode.Num8:
					vm.PressEight.Execute(null);
					return true;
				case Keycode.Num9:
					vm.PressNine.Execute(null);
					return true;
				case Keycode.Del:
					vm.AddPin.Execute(null);
					return true;
			}
			return base.OnKeyDown(keyCode, e);
		}
	}
}
