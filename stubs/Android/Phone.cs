// Stand-in for the phone itself: the activity stack, the main thread and its queue, the hardware
// (location, camera, fingerprint reader, NFC, barcode camera) and the user's actions, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.Locations;
using Android.Nfc;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;

namespace Android
{
    public class Phone
    {
        public static Phone Current { get; private set; }

        private readonly Thread mainThread = Thread.CurrentThread;
        private readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        public Phone(string filesDir, bool hasCamera, bool hasFingerprintReader)
        {
            Current = this;
            FilesDir = Directory.CreateDirectory(filesDir).FullName;
            Cameras = hasCamera ? 1 : 0;
            Fingerprint = hasFingerprintReader ? new FingerprintManager() : null;
            Context = new Application();
        }

        public readonly List<string> Log = new List<string>();
        public event Action<string> Output;
        public readonly List<Activity> Activities = new List<Activity>();

        internal readonly Application Context;
        internal readonly string FilesDir;
        internal readonly int Cameras;
        internal readonly FingerprintManager Fingerprint;
        internal readonly LocationManager Location = new LocationManager();
        internal Assembly App;
        internal Activity NfcDispatch;
        internal MobileBarcodeScanner Scanner;
        internal byte[] NextPicture;

        public Activity Top
        {
            get { return Activities.LastOrDefault(); }
        }

        internal void Print(string text)
        {
            Log.Add(text);
            if (Output != null)
                Output(text);
        }

        /// <summary>The app's resource ids of one kind (Layout, Id, Raw), by name.</summary>
        internal Dictionary<string, int> Resources(string kind)
        {
            var type = App.GetTypes().First(t => t.Name == kind && t.DeclaringType != null && t.DeclaringType.Name == "Resource");
            return type.GetFields().ToDictionary(f => f.Name, f => (int)f.GetValue(null));
        }

        internal string ResourceName(string kind, int id)
        {
            return Resources(kind).First(r => r.Value == id).Key;
        }

        /// <summary>Starts the activity that the app marks MainLauncher.</summary>
        public void Launch(Assembly app)
        {
            App = app;
            var launcher = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
            Context.StartActivity(new Intent(Context, launcher));
            RunPosted();
        }

        #region Main thread

        internal void RunOnMainThread(Action action)
        {
            if (Thread.CurrentThread == mainThread)
                action();
            else
                posted.Enqueue(action);
        }

        internal void Post(Action action)
        {
            posted.Enqueue(action);
        }

        /// <summary>
        /// Posted actions run only when Launch or Do call this, not continuously as on Android's
        /// main looper. Work queued from other threads waits for the next action or a wait.
        /// </summary>
        private void RunPosted()
        {
            Action action;
            while (posted.TryDequeue(out action))
                action();
        }

        #endregion

        #region Activity stack

        internal void Start(Intent intent)
        {
            var top = Top;
            if (top != null)
                top.OnPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Activities.Add(activity);
            Context.Created(activity);
            activity.OnCreate(null);
            // A NoHistory activity is destroyed as soon as the next one is created, before that
            // one resumes. Android finishes it only once it is no longer visible, after the next
            // one is shown.
            if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>().NoHistory)
                top.Finish();
            if (activity == Top)
                activity.OnResume();
        }

        internal void Finish(Activity activity)
        {
            var wasTop = activity == Top;
            if (!Activities.Remove(activity))
                return;
            if (wasTop)
                activity.OnPause();
            // Only OnPause and OnDestroy are called here. Android also calls OnStop between them.
            activity.OnDestroy();
            activity.IsDestroyed = true;
            Context.Destroyed(activity);
            if (wasTop && Top != null)
                Top.OnResume();
        }

        #endregion

        #region The screen

        public string Screen()
        {
            var screen = new StringBuilder();
            if (Top == null)
                return "(no app running)";
            screen.AppendLine("== " + Top.GetType().Name + (Scanner != null ? " (scanning)" : string.Empty));
            var views = VisibleViews().Select(v => v.Describe()).Where(d => d != null);
            return screen.Append(string.Join(Environment.NewLine, views)).ToString();
        }

        private IEnumerable<View> VisibleViews()
        {
            if (Scanner != null)
                return Scanner.CustomOverlay == null ? new View[0] : Scanner.CustomOverlay.Visible();
            return (Top.Window.Title == null ? new View[0] : Top.Window.Title.Visible())
                .Concat(Top.Content == null ? new View[0] : Top.Content.Visible());
        }

        private T Find<T>(string name) where T : View
        {
            var view = VisibleViews().OfType<T>().FirstOrDefault(v => v.Names().Contains(name));
            if (view == null)
                throw new ArgumentException("no view " + name + " on the screen");
            return view;
        }

        #endregion

        #region The user's actions

        /// <summary>Does one of the user's actions, lets the main thread run what it was posted, and shows the screen.</summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? line.Trim().Substring(line.Trim().IndexOf(' ') + 1) : string.Empty;
            switch (words.Length == 0 ? "screen" : words[0])
            {
                case "screen":
                    break;
                case "tap":
                    Find<View>(rest).PerformClick();
                    break;
                case "type":
                    Find<EditText>(words[1]).UserText(words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "check":
                    Find<CheckBox>(words[1]).UserChecked(words[2] == "on");
                    break;
                case "key":
                    Top.OnKeyDown(rest == "del" ? Keycode.Del : Keycode.Num0 + int.Parse(rest), new KeyEvent());
                    break;
                case "back":
                    if (Scanner != null)
                        Scanner.Cancel();
                    else
                        Top.OnBackPressed();
                    break;
                case "touch":
                    Top.OnTouchEvent(new MotionEvent { Action = MotionEventActions.Down });
                    break;
                case "nfc":
                    if (NfcDispatch != null && NfcDispatch == Top)
                        Top.OnNewIntent(new Intent(NfcAdapter.ActionTagDiscovered).PutExtra(NfcAdapter.ExtraId, Convert.FromHexString(rest)));
                    break;
                case "barcode":
                    if (Scanner != null)
                        Scanner.Finish(new ZXing.Result(rest, null, null, ZXing.BarcodeFormat.QR_CODE));
                    break;
                case "gps":
                    Location.Fix(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "picture":
                    NextPicture = File.ReadAllBytes(rest);
                    break;
                case "finger":
                    if (Fingerprint != null)
                        Fingerprint.Touch(rest == "ok");
                    break;
                case "wait":
                    var until = DateTime.Now.AddSeconds(double.Parse(rest, CultureInfo.InvariantCulture));
                    while (DateTime.Now < until)
                    {
                        RunPosted();
                        Thread.Sleep(20);
                    }
                    break;
                default:
                    throw new ArgumentException("unknown action " + words[0]);
            }
            RunPosted();
            return Screen();
        }

        #endregion
    }
}
