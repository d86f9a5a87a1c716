/*
 * Runs single PIN entry in the same way as the group screen, but with no sounds or toast. Input
 * comes from the keypad, the hardware keys, a barcode scan or NFC. A scan swaps in the scanner
 * layout, and non-blank scan text goes to EnterPinViewModel.SetPin. The keypad button swaps back
 * and cancels the scan. The NFC helper is initialised with this activity and follows the resume,
 * pause and new-intent lifecycle.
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
	public class EnterPinView : MvxActivity
	{
		private LinearLayout pinLayout;

		private LinearLayout scannerLayout;

		private NFC nfc;

		private MobileBarcodeScanner scanner;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The feature has to be requested before SetContentView, or Android rejects it.
			this.RequestWindowFeature(WindowFeatures.CustomTitle);

			this.SetContentView(Resource.Layout.EnterPin);
			this.Window.SetFeatureInt(WindowFeatures.CustomTitle, Resource.Layout.CustomTitle);

			this.pinLayout = this.FindViewById<LinearLayout>(Resource.Id.pinLayout);
			this.scannerLayout = this.FindViewById<LinearLayout>(Resource.Id.scannerLayout);

			// The activity starts in keypad mode with the scanner hidden.
			this.pinLayout.Visibility = ViewStates.Visible;
			this.scannerLayout.Visibility = ViewStates.Gone;

			ImageButton scan = this.FindViewById<ImageButton>(Resource.Id.scan);
			scan.Click += this.scan_Click;

			this.scanner = new MobileBarcodeScanner(this);

			// TopActivity is set to this activity before Init runs.
			Services.NFC.TopActivity = this;
			this.nfc = (NFC)Mvx.Resolve<INFC>();
			this.nfc.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private async void scan_Click(object sender, EventArgs e)
		{
			this.scannerLayout.Visibility = ViewStates.Visible;
			this.pinLayout.Visibility = ViewStates.Gone;

			// This overlay has keypad and torch buttons but no manual-entry button.
			View customOverlay = LayoutInflater.FromContext(this).Inflate(Resource.Layout.Scan2, null);
			this.scanner.UseCustomOverlay = true;

			//get the button in the custom layout and attach a click handler
			ImageButton keypad = customOverlay.FindViewById<ImageButton>(Resource.Id.keypad);
			// The overlay is freshly inflated on each scan, so each click handler is attached only
			// once per overlay.
			keypad.Click += this.keypad_Click;

			Button torchButton = customOverlay.FindViewById<Button>(Resource.Id.torch);
			// The torch is handled by a named method rather than an inline lambda.
			torchButton.Click += this.torch_Click;

			//now set this custom view as the overlay
			this.scanner.CustomOverlay = customOverlay;

			//start scanning with your customized overlay and get the results
			Result scanResult = await this.scanner.Scan();

			//do processing as normal
			if (scanResult != null && !string.IsNullOrWhiteSpace(scanResult.Text))
			{
				((EnterPinViewModel)this.ViewModel).SetPin(scanResult.Text);
			}
		}

		private void torch_Click(object s, EventArgs arg)
		{
			this.scanner.ToggleTorch();
		}

		private void keypad_Click(object sender, EventArgs e)
		{
			this.scannerLayout.Visibility = ViewStates.Gone;
			this.pinLayout.Visibility = ViewStates.Visible;

			// Cancel ends the Scan awaited in scan_Click, which then gets no usable text and sets
			// nothing.
			this.scanner.Cancel();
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

		/// <summary>
		/// Back is turned into navigation home instead of closing the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			((BaseViewModel)this.ViewModel).Home();
		}

		public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// The cast throws if the bound view model is not an EnterPinViewModel.
			EnterPinViewModel vm = (EnterPinViewModel)this.ViewModel;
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
					// Del submits the entered PIN through Go, where the group screen runs AddPin.
					vm.Go.Execute(null);
					return true;
			}
			// Keys not mapped above are left to the base activity.
			return base.OnKeyDown(keyCode, e);
		}
	}
}
