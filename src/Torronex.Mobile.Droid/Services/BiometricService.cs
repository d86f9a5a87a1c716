/*
 * Reports fingerprint checks as the app's biometric service. Start begins an authentication with
 * this object as the callback, and each success or failed attempt is reported through OnCompleted
 * as true or false. The system service is fetched anew on each read of Manager.
 */
namespace Torronex.Mobile.Services
{
    using Android.App;
    using Android.Content;
    using Android.Hardware.Fingerprints;

    using Torronex.Mobile.Core.Model;
    using Torronex.Mobile.Core.Services;

    /// <summary>
    /// Checks a finger on the phone's fingerprint reader; supported only where the phone has one.
    /// </summary>
    public class BiometricService : FingerprintManager.AuthenticationCallback, IBiometricService
    {
        public event Finished OnCompleted;

        /// <summary>
        /// A missing fingerprint service gives a null manager, and so false rather than an
        /// exception.
        /// </summary>
        public bool IsSupported
        {
            get { return this.Manager != null && this.Manager.IsHardwareDetected; }
        }

        public string BiometricType
        {
            get { return "Fingerprint"; }
        }

        private FingerprintManager Manager
        {
            get { return (FingerprintManager)Application.Context.GetSystemService(Context.FingerprintService); }
        }

        public void Start(Person person)
        {
            this.Manager.Authenticate(null, null, 0, this, null);
        }

        public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            this.Completed(true);
        }

        public override void OnAuthenticationFailed()
        {
            // On Android a rejected finger calls this while the reader keeps listening, so a false
            // may be followed by a later true.
            this.Completed(false);
        }

        private void Completed(bool result)
        {
            // With no subscribers the result is simply dropped.
            if (this.OnCompleted != null)
            {
                this.OnCompleted(result);
            }
        }
    }
}
