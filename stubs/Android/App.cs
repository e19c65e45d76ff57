// Stand-in for Android's application, context, activity and dialog classes: not Android itself.
// The device (AndroidStub.Device) runs their life cycle on its one UI thread.
using System;
using System.Text;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Context()
        {
        }

        public Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Assets, Resources and ContentResolver each build a new object on every read in this
        /// stub, while Android hands back one kept instance per context.
        /// </summary>
        public Android.Content.Res.AssetManager Assets
        {
            get { return new Android.Content.Res.AssetManager(); }
        }

        public Android.Content.Res.Resources Resources
        {
            get { return new Android.Content.Res.Resources(); }
        }

        public ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        /// <summary>
        /// DEVICE/sdcard/Android/data/MisaRen/files, created when asked.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            // The type argument is ignored here, so every type gives the same folder; Android
            // returns a subfolder named by the type when it is not null.
            string dir = System.IO.Path.Combine(Device.Current.Folder, "sdcard", "Android", "data", "MisaRen", "files");
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.Current.StartActivity(this as Android.App.Activity, intent, -1);
        }

        public void SendBroadcast(Intent intent)
        {
            // The broadcast reaches no receiver in this stub; it is only recorded as a notice and
            // appears on the next printed screen.
            Device.Current.Notice("Broadcast: " + intent.Action + " " + intent.Data);
        }
    }

    public class Intent
    {
        public const string ActionMediaMounted = "android.intent.action.MEDIA_MOUNTED";

        readonly System.Collections.Generic.Dictionary<string, object> m_Extras = new System.Collections.Generic.Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        internal Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }

        public Intent PutExtra(string name, string value)
        {
            m_Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            m_Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return m_Extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return m_Extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class Application : Context
    {
        internal static Application s_Current;

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static Context Context
        {
            get { return s_Current; }
        }

        public virtual void OnCreate()
        {
        }
    }

    public class ActionBar
    {
        public Android.Graphics.Drawables.Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d)
        {
            Background = d;
        }
    }

    public class Activity : Context
    {
        internal View m_Content;
        internal View m_Focus;
        internal bool m_Finished;
        internal Activity m_Caller;
        internal int m_RequestCode = -1;
        internal Result m_Result = Result.Canceled;
        internal Intent m_ResultData;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public int ThemeResId { get; private set; }
        public ActionBar ActionBar { get; } = new ActionBar();

        public Android.App.Application Application
        {
            get { return Android.App.Application.s_Current; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.FromContext(this); }
        }

        public void SetTheme(int resid)
        {
            // Only the id is kept; no theme styles are applied to any view.
            ThemeResId = resid;
        }

        public void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public void SetContentView(View view)
        {
            m_Content = view;
            m_Focus = null;
            view.m_Window = this;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return m_Content?.FindViewById<T>(id);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.Current.StartActivity(this, intent, requestCode);
        }

        public void SetResult(Result resultCode)
        {
            SetResult(resultCode, null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            m_Result = resultCode;
            m_ResultData = data;
        }

        public virtual void Finish()
        {
            // Here finishing runs synchronously inside this call: the activity leaves the stack,
            // OnDestroy runs and the caller's OnActivityResult follows, with no OnPause or OnStop.
            // On Android the activity finishes after the call returns.
            Device.Current.Finish(this);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void RunOnUiThread(Action action)
        {
            // The action is always queued here, to run after the current command's own work, even
            // when already on the UI thread; Android runs it at once in that case.
            Device.Current.Post(action);
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class ListActivity : Activity
    {
        /// <summary>
        /// The list with id android:id/list: the activity's own when no layout was set, else the
        /// one in the layout.
        /// </summary>
        public ListView ListView
        {
            get
            {
                if (m_Content == null)
                    SetContentView(new ListView(this) { Id = Android.Resource.Id.List });
                return m_Content.FindViewById<ListView>(Android.Resource.Id.List);
            }
        }

        public IListAdapter ListAdapter
        {
            get { return ListView.Adapter; }
            set { ListView.Adapter = value; }
        }

        protected virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }

        internal void ClickItem(int position)
        {
            ListView l = ListView;
            if (position < 0 || position >= l.Adapter.Count)
                throw new ArgumentException("Keine Zeile " + position + " in der Liste");
            OnListItemClick(l, l.Adapter.GetView(position, null, null), position, l.Adapter.GetItemId(position));
        }
    }

    public class Dialog
    {
        internal string m_Title;

        public Dialog(Context context)
        {
            Owner = context as Activity;
        }

        internal Activity Owner { get; }

        public void SetTitle(string title)
        {
            m_Title = title;
        }

        public void Show()
        {
            Device.Current.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            Device.Current.Dialogs.Remove(this);
        }

        /// <summary>
        /// The user presses the positive (ok) or the negative button.
        /// </summary>
        internal virtual void Answer(bool ok)
        {
            Dismiss();
        }

        internal virtual void Print(StringBuilder sb)
        {
            sb.AppendLine("-- " + GetType().Name + ": " + m_Title);
        }
    }

    public class AlertDialog : Dialog
    {
        internal string m_Message;
        internal View m_View;
        string m_PositiveText, m_NegativeText;
        EventHandler<DialogClickEventArgs> m_Positive, m_Negative;

        internal AlertDialog(Context context) : base(context)
        {
        }

        internal override void Answer(bool ok)
        {
            Dismiss();
            (ok ? m_Positive : m_Negative)?.Invoke(this, new DialogClickEventArgs(ok ? -1 : -2));
        }

        internal override void Print(StringBuilder sb)
        {
            base.Print(sb);
            if (m_Message != null)
                sb.AppendLine("   " + m_Message);
            if (m_View != null)
                Device.Current.Print(sb, m_View);
            sb.AppendLine("   [ok] " + m_PositiveText + "  [cancel] " + m_NegativeText);
        }

        public class Builder
        {
            readonly AlertDialog m_Dialog;

            public Builder(Context context)
            {
                m_Dialog = new AlertDialog(context);
            }

            public Builder SetMessage(string message)
            {
                m_Dialog.m_Message = message;
                return this;
            }

            public Builder SetTitle(string title)
            {
                m_Dialog.m_Title = title;
                return this;
            }

            public Builder SetView(View view)
            {
                m_Dialog.m_View = view;
                view.m_Window = m_Dialog;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                m_Dialog.m_PositiveText = text;
                m_Dialog.m_Positive = handler;
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetPositiveButton(Device.Current.GetString(textId), handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                m_Dialog.m_NegativeText = text;
                m_Dialog.m_Negative = handler;
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetNegativeButton(Device.Current.GetString(textId), handler);
            }

            public AlertDialog Create()
            {
                // Every Create returns the same dialog object here, while Android's builder makes
                // a new dialog on each call.
                return m_Dialog;
            }

            public AlertDialog Show()
            {
                m_Dialog.Show();
                return m_Dialog;
            }
        }
    }

    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> m_CallBack;
        internal DateTime m_Date;

        /// <summary>
        /// The month is 0-based, as on Android.
        /// </summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            m_CallBack = callBack;
            m_Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        internal override void Answer(bool ok)
        {
            Dismiss();
            if (ok)
                m_CallBack?.Invoke(this, new DateSetEventArgs(m_Date));
        }

        internal override void Print(StringBuilder sb)
        {
            base.Print(sb);
            sb.AppendLine("   " + m_Date.ToString("d.M.yyyy"));
        }

        public class DateSetEventArgs : EventArgs
        {
            internal DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : Dialog
    {
        readonly EventHandler<TimeSetEventArgs> m_CallBack;
        internal int m_Hour, m_Minute;

        /// <summary>
        /// is24HourView is ignored; the printed screen always shows the hour as a plain 24-hour
        /// number.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            m_CallBack = callBack;
            m_Hour = hourOfDay;
            m_Minute = minute;
        }

        internal override void Answer(bool ok)
        {
            Dismiss();
            if (ok)
                m_CallBack?.Invoke(this, new TimeSetEventArgs(m_Hour, m_Minute));
        }

        internal override void Print(StringBuilder sb)
        {
            base.Print(sb);
            sb.AppendLine("   " + m_Hour + ":" + m_Minute.ToString("00"));
        }

        public class TimeSetEventArgs : EventArgs
        {
            internal TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
