// Stand-in for Android's views and widgets (Android.Views, Android.Widget), with MvvmCross's layout
// inflation: layouts are read from the app's Resources/layout and their MvxBind bindings applied.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8,
    }

    public enum WindowFeatures
    {
        CustomTitle = 7,
    }

    public enum GravityFlags
    {
        Top = 48,
    }

    public enum Keycode
    {
        Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        Del = 67,
    }

    public enum MotionEventActions
    {
        Down = 0,
    }

    public class KeyEvent
    {
    }

    public class MotionEvent
    {
        public MotionEventActions Action { get; set; }
    }

    public class Window
    {
        internal View Title { get; private set; }

        public void SetFeatureInt(WindowFeatures featureId, int value)
        {
            Title = LayoutInflater.Inflate(value, (object)null);
        }
    }

    public class View
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public event EventHandler Click;

        internal string IdName;
        internal string Binding;
        internal Action<object> UserInput;

        public void PerformClick()
        {
            if (Enabled && Click != null)
                Click(this, EventArgs.Empty);
        }

        public virtual T FindViewById<T>(int id) where T : View
        {
            return Id == id ? this as T : null;
        }

        internal virtual IEnumerable<View> Visible()
        {
            return Visibility == ViewStates.Visible ? new[] { this } : new View[0];
        }

        /// <summary>The names the user may call this view by: its id, its text and its bindings' sources.</summary>
        internal virtual IEnumerable<string> Names()
        {
            var sources = (Binding ?? string.Empty).Split(';').Select(b => b.Trim().Split(' ').Last());
            return new[] { IdName }.Concat(sources);
        }

        internal virtual string Describe()
        {
            return GetType().Name + (IdName == null ? string.Empty : " #" + IdName) + Details()
                + (Binding == null ? string.Empty : " {" + Binding + "}") + (Enabled ? string.Empty : " (disabled)");
        }

        internal virtual string Details()
        {
            return string.Empty;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public void AddView(View child)
        {
            children.Add(child);
        }

        public override T FindViewById<T>(int id)
        {
            return base.FindViewById<T>(id) ?? children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }

        internal override IEnumerable<View> Visible()
        {
            return base.Visible().Any() ? base.Visible().Concat(children.SelectMany(c => c.Visible())) : base.Visible();
        }

        internal override string Describe()
        {
            return null;
        }
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    /// <summary>The camera's preview: its surface is created once the screen is shown.</summary>
    public class SurfaceView : View, ISurfaceHolder
    {
        public ISurfaceHolder Holder
        {
            get { return this; }
        }

        public void AddCallback(ISurfaceHolderCallback callback)
        {
            Phone.Current.Post(() => callback.SurfaceCreated(this));
        }
    }

    public class LayoutInflater
    {
        internal LayoutInflater(Context context)
        {
        }

        public static LayoutInflater FromContext(Context context)
        {
            return new LayoutInflater(context);
        }

        /// <summary>
        /// The root is ignored, and the layout comes back unattached and unbound; Android's
        /// inflater adds the new views to a given root and then returns that root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, (object)null);
        }

        /// <summary>Inflates the app's layout, binding its MvxBind attributes to the context where one is given.</summary>
        internal static View Inflate(int resource, object bindingContext)
        {
            var phone = Phone.Current;
            using (var stream = phone.App.GetManifestResourceStream("layout/" + phone.ResourceName("Layout", resource) + ".xml"))
            {
                return Create(XElement.Load(stream), bindingContext, phone.Resources("Id"));
            }
        }

        private static string Attribute(XElement element, string name)
        {
            return element.Attributes().Where(a => a.Name.LocalName == name).Select(a => a.Value).FirstOrDefault();
        }

        private static View Create(XElement element, object bindingContext, Dictionary<string, int> ids)
        {
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            var id = Attribute(element, "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                view.Id = ids[view.IdName];
            }
            // The text attribute is set as written, so a reference such as @string/name stays
            // literal, where Android resolves it to the string resource.
            if (Attribute(element, "text") != null)
                ((TextView)view).Text = Attribute(element, "text");
            // Only "gone" is read; Android also takes "invisible", which this stub leaves visible.
            if (Attribute(element, "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            view.Binding = Attribute(element, "MvxBind");
            // Each binding is read as just its first two words, the target and the source path;
            // MvvmCross's binding text can also name converters and modes, which this stub doesn't
            // parse.
            if (view.Binding != null && bindingContext != null)
                foreach (var binding in view.Binding.Split(';'))
                    Bind(view, binding.Trim().Split(' ')[0], binding.Trim().Split(' ')[1], bindingContext);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child, bindingContext, ids));
            return view;
        }

        /// <summary>Click to a command (its CanExecute as the view's enabled state), Text and Checked both ways, Visibility from a bool.</summary>
        private static void Bind(View view, string target, string path, object source)
        {
            Func<object> get = () => path.Split('.').Aggregate(source, (o, p) => o == null ? null : o.GetType().GetProperty(p).GetValue(o));
            var property = source.GetType().GetProperty(path);
            Action refresh;
            if (target == "Click")
            {
                var command = (ICommand)get();
                view.Click += (s, e) => command.Execute(null);
                refresh = () => view.Enabled = command.CanExecute(null);
                command.CanExecuteChanged += (s, e) => refresh();
            }
            else if (target == "Visibility")
                refresh = () => view.Visibility = (bool)get() ? ViewStates.Visible : ViewStates.Gone;
            else
            {
                if (target == "Checked")
                    refresh = () => ((CheckBox)view).Checked = (bool)get();
                else
                    refresh = () => ((TextView)view).Text = Convert.ToString(get(), CultureInfo.InvariantCulture);
                view.UserInput = value => property.SetValue(source, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            refresh();
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null)
                notifying.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == path.Split('.')[0])
                        refresh();
                };
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
    }

    public class FrameLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        public string Text { get; set; }

        /// <summary>
        /// This does nothing in this stub; Android sets the text view's width in pixels.
        /// </summary>
        public void SetWidth(int pixels)
        {
        }

        internal override IEnumerable<string> Names()
        {
            return base.Names().Concat(new[] { Text });
        }

        internal override string Details()
        {
            return " \"" + Text + "\"";
        }
    }

    public class EditText : TextView
    {
        internal void UserText(string text)
        {
            Text = text;
            if (UserInput != null)
                UserInput(text);
        }
    }

    public class Button : TextView
    {
    }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }

        internal void UserChecked(bool value)
        {
            Checked = value;
            if (UserInput != null)
                UserInput(value);
        }

        internal override string Details()
        {
            return (Checked ? " [x]" : " [ ]") + base.Details();
        }
    }

    public class ImageView : View
    {
        private Bitmap bitmap;

        public void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
        }

        internal override string Details()
        {
            return bitmap == null ? string.Empty : " (picture " + bitmap.Width + "x" + bitmap.Height + ")";
        }
    }

    public class ImageButton : ImageView
    {
    }

    public enum ToastLength
    {
        Long = 1,
    }

    /// <summary>A toast is printed as it shows: the description of each of its views.</summary>
    public class Toast
    {
        public Toast(Context context)
        {
        }

        public ToastLength Duration { get; set; }
        public View View { get; set; }

        /// <summary>
        /// The position is ignored in this stub; Android places the toast by the gravity and
        /// offsets.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            Phone.Current.Print("toast: " + string.Join("; ", View.Visible().Select(v => v.Describe()).Where(d => d != null)));
        }
    }
}
