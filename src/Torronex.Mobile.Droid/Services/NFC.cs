/*
 * Drives NFC foreground dispatch for the activity held in TopActivity. Init fetches the adapter,
 * and Resume and Pause switch dispatch on and off. ProcessData turns the tag id in an incoming
 * intent into hex and raises OnReadTag only between Start and Stop.
 */
namespace Torronex.Mobile.Services
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Nfc;

    using Torronex.Mobile.Core.Services;

    /// <summary>
    /// Reads NFC tags in the activity in front (foreground dispatch): the tag's id, as hex digits, is the PIN.
    /// </summary>
    public class NFC : INFC
    {
        /// <summary>
        /// Must be set before Init, and Resume and Pause use whatever activity it holds at that
        /// moment.
        /// </summary>
        public static Activity TopActivity;

        private NfcAdapter adapter;

        private bool started;

        public event NFCTagRead OnReadTag;

        public void Init()
        {
            this.adapter = NfcAdapter.GetDefaultAdapter(TopActivity);
        }

        public void Resume()
        {
            if (this.adapter != null)
            {
                // SingleTop makes a tag reopen the activity already in front, so the intent
                // reaches it as a new intent rather than a new screen.
                var intent = new Intent(TopActivity, TopActivity.GetType()).AddFlags(ActivityFlags.SingleTop);
                this.adapter.EnableForegroundDispatch(TopActivity, PendingIntent.GetActivity(TopActivity, 0, intent, 0), null, null);
            }
        }

        public void Pause()
        {
            if (this.adapter != null)
            {
                this.adapter.DisableForegroundDispatch(TopActivity);
            }
        }

        public void ProcessData(Intent intent)
        {
            var id = intent.GetByteArrayExtra(NfcAdapter.ExtraId);
            if (this.started && id != null && this.OnReadTag != null)
            {
                // Id bytes 04 A1 FF give "04-A1-FF" from BitConverter, and then "04A1FF".
                this.OnReadTag(BitConverter.ToString(id).Replace("-", string.Empty));
            }
        }

        public void Start()
        {
            this.started = true;
        }

        public void Stop()
        {
            this.started = false;
        }
    }
}
