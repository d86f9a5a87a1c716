// Stand-in for Android's application framework (Android.App, .Content, .OS, .Runtime, .Net, .Nfc,
// .Locations, .Hardware, .Media and Java.IO.File), on the stand-in phone.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
    }

    public class Application : Context
    {
        private readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
        }

        public static Context Context
        {
            get { return Phone.Current.Context; }
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Add(callback);
        }

        internal void Created(Activity activity)
        {
            // The saved-state bundle is always null in this stub, unlike Android, which passes the
            // bundle a re-created activity was saved with.
            callbacks.ForEach(c => c.OnActivityCreated(activity, null));
        }

        internal void Destroyed(Activity activity)
        {
            callbacks.ForEach(c => c.OnActivityDestroyed(activity));
        }
    }

    public class Activity : Context
    {
        private readonly Window window = new Window();

        public Intent Intent { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        internal View Content { get; private set; }

        public Window Window
        {
            get { return window; }
        }

        public Context ApplicationContext
        {
            get { return Phone.Current.Context; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return new LayoutInflater(this); }
        }

        public FragmentManager FragmentManager { get; } = new FragmentManager();

        public Resources Resources { get; } = new Resources();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Ignores the feature and always returns true in this stub; Android returns whether the
        /// feature could be enabled.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void SetContentView(int layoutResId)
        {
            SetContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public void SetContentView(View view)
        {
            Content = view;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content == null ? null : Content.FindViewById<T>(id);
        }

        public void RunOnUiThread(Action action)
        {
            Phone.Current.RunOnMainThread(action);
        }

        public void Finish()
        {
            Phone.Current.Finish(this);
        }
    }

    public class Resources
    {
        /// <summary>
        /// Density is fixed at 1 here; on Android it comes from the device's screen.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1f };
    }

    public class DisplayMetrics
    {
        public float Density { get; set; }
    }

    public class Fragment
    {
        internal bool Attached;
    }

    public class FragmentManager
    {
        private readonly Dictionary<string, Fragment> fragments = new Dictionary<string, Fragment>();

        public Fragment FindFragmentByTag(string tag)
        {
            Fragment fragment;
            return fragments.TryGetValue(tag, out fragment) ? fragment : null;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(fragments);
        }
    }

    public class FragmentTransaction
    {
        private readonly Dictionary<string, Fragment> fragments;
        private readonly List<Action> work = new List<Action>();

        internal FragmentTransaction(Dictionary<string, Fragment> fragments)
        {
            this.fragments = fragments;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            // Here the tag can be found as soon as Add runs and the container id is ignored;
            // Android places the fragment in that container only when the committed transaction
            // executes.
            fragments[tag] = fragment;
            work.Add(() => fragment.Attached = true);
            return this;
        }

        /// <summary>As on Android, the fragments are attached later, on the main thread.</summary>
        public int Commit()
        {
            work.ForEach(Phone.Current.Post);
            // Always 0 in this stub; Android returns a negative number when the transaction was
            // not added to the back stack.
            return 0;
        }
    }

    public enum PendingIntentFlags
    {
        None = 0,
    }

    public class PendingIntent
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Ignores every argument; on Android the pending intent wraps the intent given.
            return new PendingIntent();
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class Context
    {
        public const string LocationService = "location";
        public const string FingerprintService = "fingerprint";

        public Java.IO.File FilesDir
        {
            get { return new Java.IO.File(Phone.Current.FilesDir); }
        }

        public object GetSystemService(string name)
        {
            // Only the location and fingerprint services exist in this stub, and any other name
            // gives null.
            return name == LocationService ? Phone.Current.Location : name == FingerprintService ? (object)Phone.Current.Fingerprint : null;
        }

        /// <summary>Views open in the phone's browser; activities start later, on the main thread.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Action == Intent.ActionView)
                Phone.Current.Print("opened URL " + intent.Data);
            else
                Phone.Current.Post(() => Phone.Current.Start(intent));
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        internal Type Component { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            // The flags are dropped in this stub, while Android stores them on the intent.
            return this;
        }

        public Intent PutExtra(string name, byte[] value)
        {
            Extras[name] = value;
            return this;
        }

        public byte[] GetByteArrayExtra(string name)
        {
            object value;
            return Extras.TryGetValue(name, out value) ? value as byte[] : null;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = path;
        }

        public string AbsolutePath { get; private set; }
    }
}

namespace Android.Nfc
{
    using Android.App;

    public class NfcAdapter
    {
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraId = "android.nfc.extra.ID";

        public static NfcAdapter GetDefaultAdapter(Context context)
        {
            // Never null here, so every phone seems to have NFC; Android returns null where there
            // is no adapter.
            return new NfcAdapter();
        }

        /// <summary>Tags held to the phone go to this activity while it is in front.</summary>
        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, object[] filters, string[][] techLists)
        {
            Phone.Current.NfcDispatch = activity;
        }

        public void DisableForegroundDispatch(Activity activity)
        {
            if (Phone.Current.NfcDispatch == activity)
                Phone.Current.NfcDispatch = null;
        }
    }
}

namespace Android.Locations
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
    }

    public class LocationManager
    {
        public const string GpsProvider = "gps";

        private readonly List<ILocationListener> listeners = new List<ILocationListener>();

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            listeners.Remove(listener);
        }

        internal void Fix(double latitude, double longitude)
        {
            foreach (var listener in listeners.ToArray())
                listener.OnLocationChanged(new Location { Latitude = latitude, Longitude = longitude });
        }
    }
}

namespace Android.Hardware
{
    using SkiaSharp;

    public enum CameraFacing
    {
        Front = 1,
    }

    /// <summary>The phone's one camera faces front; a picture is the one the user gave, or a blank one.</summary>
    public class Camera
    {
        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IFaceDetectionListener
        {
            void OnFaceDetection(Face[] faces, Camera camera);
        }

        public class Face
        {
            public int Score { get; set; }
        }

        public class CameraInfo
        {
            public CameraFacing Facing { get; set; }
        }

        public static int NumberOfCameras
        {
            get { return Phone.Current.Cameras; }
        }

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            cameraInfo.Facing = CameraFacing.Front;
        }

        public static Camera Open(int cameraId)
        {
            return new Camera();
        }

        public void SetPreviewDisplay(Android.Views.ISurfaceHolder holder)
        {
        }

        public void SetDisplayOrientation(int degrees)
        {
        }

        public void StartPreview()
        {
        }

        public void StopPreview()
        {
        }

        public void Release()
        {
        }

        /// <summary>
        /// The shutter and raw callbacks are ignored, and the JPEG callback runs at once inside
        /// this call; on Android it comes later.
        /// </summary>
        public void TakePicture(object shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            var picture = Phone.Current.NextPicture;
            Phone.Current.NextPicture = null;
            if (picture == null)
                using (var blank = new SKBitmap(4, 3))
                {
                    blank.Erase(SKColors.White);
                    picture = SKImage.FromBitmap(blank).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
                }
            jpeg.OnPictureTaken(picture, this);
        }
    }
}

namespace Android.Hardware.Fingerprints
{
    public class FingerprintManager
    {
        private AuthenticationCallback callback;

        public bool IsHardwareDetected
        {
            get { return true; }
        }

        public void Authenticate(object crypto, object cancel, int flags, AuthenticationCallback callback, object handler)
        {
            this.callback = callback;
        }

        internal void Touch(bool matches)
        {
            var waiting = callback;
            // Any touch ends the wait here, so nothing after a failed match is reported, while on
            // Android a rejected finger does not end authentication.
            callback = null;
            if (waiting != null && matches)
                waiting.OnAuthenticationSucceeded(new AuthenticationResult());
            else if (waiting != null)
                waiting.OnAuthenticationFailed();
        }

        public abstract class AuthenticationCallback
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }
        }

        public class AuthenticationResult
        {
        }
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    /// <summary>Plays a sound by printing the name of its raw resource.</summary>
    public class SoundPool
    {
        private readonly List<string> sounds = new List<string>();

        public SoundPool(int maxStreams, Stream streamType, int srcQuality)
        {
        }

        public int Load(Context context, int resId, int priority)
        {
            sounds.Add(Phone.Current.ResourceName("Raw", resId));
            return sounds.Count;
        }

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            Phone.Current.Print("sound " + sounds[soundID - 1]);
            // Returns the sound id; Android returns a new stream id, or 0 on failure.
            return soundID;
        }

        public void Release()
        {
            sounds.Clear();
        }
    }
}
