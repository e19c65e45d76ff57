// Stand-in for Android's views and widgets and for the camera scanner library (ZXing.Mobile): not
// Android itself. Views keep their state (text, visibility, focus, colours, adapters) and the
// device shows them as text; nothing is drawn. The scanned text comes from the user.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using AndroidStub;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum FocusSearchDirection
    {
        Down = 130
    }

    [Flags]
    public enum GravityFlags
    {
        FillHorizontal = 7,
        Bottom = 80
    }

    public class MotionEvent
    {
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup m_Parent;
        /// <summary>
        /// What the root of this view's tree belongs to: an activity, a dialog or the scanner.
        /// </summary>
        internal object m_Window;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Color BackgroundColor { get; private set; }
        public int MinimumHeight { get; private set; }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        public bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        internal View Root
        {
            get
            {
                View v = this;
                while (v.m_Parent != null)
                    v = v.m_Parent;
                return v;
            }
        }

        /// <summary>
        /// The view and all its parents are visible, in a window that is on screen.
        /// </summary>
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.m_Parent)
                    if (v.Visibility != ViewStates.Visible)
                        return false;
                return Device.Current.OnScreen(Root.m_Window);
            }
        }

        public bool IsFocused
        {
            // Only an activity keeps a focused view in this stub, so a view in a dialog or in the
            // scanner never reports focus.
            get { return (Root.m_Window as Android.App.Activity)?.m_Focus == this; }
        }

        internal bool CanTakeFocus
        {
            // Acts as if always in touch mode: a view needs FocusableInTouchMode as well as
            // Focusable. A Button, which sets only Focusable, can therefore never take focus here.
            get { return IsShown && Enabled && Focusable && FocusableInTouchMode; }
        }

        public bool RequestFocus()
        {
            var activity = Root.m_Window as Android.App.Activity;
            if (activity == null || !CanTakeFocus)
                return false;
            View old = activity.m_Focus;
            if (old == this)
                return true;
            activity.m_Focus = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        /// <summary>
        /// The next view after this one in layout order that can take focus, else null.
        /// </summary>
        public View FocusSearch(FocusSearchDirection direction)
        {
            // The direction is ignored, and the search follows layout order instead of the screen
            // positions that Android uses.
            return Walk(Root).SkipWhile(v => v != this).Skip(1).FirstOrDefault(v => v.CanTakeFocus);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Walk(this).FirstOrDefault(v => v.Id == id) as T;
        }

        /// <summary>
        /// The view and its children, in layout order.
        /// </summary>
        internal static IEnumerable<View> Walk(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                foreach (View child in group.m_Children)
                    foreach (View v in Walk(child))
                        yield return v;
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> m_Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            child.m_Parent = this;
            m_Children.Add(child);
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }
    }

    public class LayoutInflater
    {
        readonly Context m_Context;

        LayoutInflater(Context context)
        {
            m_Context = context;
        }

        public static LayoutInflater FromContext(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            View view = Device.Current.Inflate(m_Context, resource);
            if (root == null)
                return view;
            root.AddView(view);
            return root;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string m_Text;

        Toast(string text)
        {
            m_Text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The duration is ignored, and the text only reaches the device when Show is called.
            return new Toast(text);
        }

        public void Show()
        {
            Device.Current.ShowToast(m_Text);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; }
        }
    }

    public class HorizontalScrollView : ViewGroup
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        string m_Text = "";

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                m_Text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(value));
            }
        }

        public InputTypes InputType { get; set; }
        public Color TextColor { get; private set; }

        public int Length()
        {
            return m_Text.Length;
        }

        public void SetText(string text, BufferType type)
        {
            // The buffer type is ignored.
            Text = text;
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Focusable = true;
        }
    }

    public class DatePicker : View
    {
        System.DateTime m_Date = System.DateTime.Today;
        IOnDateChangedListener m_Listener;

        public DatePicker(Context context) : base(context)
        {
        }

        public System.DateTime DateTime
        {
            get { return m_Date; }
        }

        /// <summary>
        /// The month is 0-based, as on Android; the listener is not called here.
        /// </summary>
        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            m_Date = new System.DateTime(year, monthOfYear + 1, dayOfMonth);
            m_Listener = onDateChangedListener;
        }

        /// <summary>
        /// The user sets a date.
        /// </summary>
        internal void SetByUser(System.DateTime date)
        {
            m_Date = date;
            m_Listener?.OnDateChanged(this, date.Year, date.Month - 1, date.Day);
        }

        public interface IOnDateChangedListener
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Does nothing here, while on Android it makes attached list views refresh their items.
        /// </summary>
        public void NotifyDataSetChanged()
        {
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.Object(this[position]);
        }
    }

    public class ListView : View
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }
    }

    public class GridView : View
    {
        public GridView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }
        public int NumColumns { get; private set; } = 1;

        public void SetNumColumns(int numColumns)
        {
            NumColumns = numColumns;
        }

        /// <summary>
        /// Does nothing here, unlike Android, which redraws the grid's item views.
        /// </summary>
        public void InvalidateViews()
        {
        }
    }
}

namespace ZXing.Mobile
{
    using System.Threading.Tasks;

    /// <summary>
    /// Stand-in for the camera scanner: the device waits for the text that the user holds before
    /// the camera (`scan TEXT`), or for `back`.
    /// </summary>
    public class MobileBarcodeScanner
    {
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void Initialize(Android.App.Application application)
        {
        }

        public bool UseCustomOverlay { get; set; }
        public Android.Views.View CustomOverlay { get; set; }
        public bool TorchOn { get; private set; }

        public void ToggleTorch()
        {
            TorchOn = !TorchOn;
        }

        public Task<ZXing.Result> Scan(MobileBarcodeScanningOptions options)
        {
            // The options are ignored.
            return Device.Current.OpenScanner(this);
        }
    }

    public class MobileBarcodeScanningOptions
    {
    }

    public class Resource
    {
        public class Id
        {
            public static int contentFrame;
        }

        public class Layout
        {
            public static int zxingscanneractivitylayout;
            public static int zxingscannerfragmentlayout;
        }
    }
}
