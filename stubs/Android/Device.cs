// Stand-in for the Android handheld: not Android itself. It loads the app, runs its activities on
// one UI thread, shows each screen as text and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStub
{
    public class Device
    {
        static readonly XNamespace s_Android = "http://schemas.android.com/apk/res/android";

        internal readonly List<Activity> Stack = new List<Activity>();
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        readonly Queue<Action> m_Posted = new Queue<Action>();
        readonly List<string> m_Notices = new List<string>();
        Dictionary<string, string> m_Strings;
        ScanRequest m_Scan;
        Type m_Resource;

        public Device(string folder, Assembly app)
        {
            Folder = Path.GetFullPath(folder);
            App = app;
            Directory.CreateDirectory(Folder);
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static Device Current { get; private set; }
        public string Folder { get; }
        public Assembly App { get; }
        public bool Ended { get; private set; }
        public List<string> Toasts { get; } = new List<string>();

        public string AppDir
        {
            get { return Path.GetDirectoryName(App.Location); }
        }

        /// <summary>
        /// 16 hex digits, made once for the device folder and kept there.
        /// </summary>
        public string AndroidId
        {
            get
            {
                string file = Path.Combine(Folder, "android_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Random.Shared.NextInt64().ToString("x16"));
                return File.ReadAllText(file).Trim();
            }
        }

        internal Activity Top
        {
            get { return Stack.Count > 0 ? Stack[Stack.Count - 1] : null; }
        }

        /// <summary>
        /// Creates the app's [Application] class and starts the activity marked MainLauncher.
        /// </summary>
        public string Start()
        {
            return OnUiThread(() =>
            {
                Type appType = App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
                var app = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.s_Current = app;
                app.OnCreate();
                Type main = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(null, new Intent(app, main), -1);
            });
        }

        /// <summary>
        /// Runs one command and returns the screen after it.
        /// </summary>
        public string Execute(string command)
        {
            return OnUiThread(() => Command(command.Trim()));
        }

        string OnUiThread(Action action)
        {
            var oldContext = SynchronizationContext.Current;
            var oldCulture = CultureInfo.CurrentCulture;
            var oldUICulture = CultureInfo.CurrentUICulture;
            Current = this;
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            // Every command runs under the German culture, whatever the host's culture is, so
            // number and date parsing and formatting in the app follow de-DE.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                if (Ended)
                    throw new InvalidOperationException("Die App ist beendet");
                action();
                // Unlike Android's looper, which keeps running, queued work runs only here. Await
                // continuations come through UiContext, and RunOnUiThread posts arrive the same
                // way. All of them drain before the screen is printed, so a command's effects show
                // in the text it returns, and work posted while draining runs in the same loop.
                while (m_Posted.Count > 0)
                    m_Posted.Dequeue()();
                return Screen();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(oldContext);
                CultureInfo.CurrentCulture = oldCulture;
                CultureInfo.CurrentUICulture = oldUICulture;
            }
        }

        internal void Post(Action action)
        {
            m_Posted.Enqueue(action);
        }

        void Command(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                    View view = Find(arg);
                    if (!view.Enabled)
                        return;
                    if (view is EditText)
                        view.RequestFocus();
                    else
                        view.PerformClick();
                    break;
                case "type":
                    View input = Dialogs.Count > 0 ? (TopDialog() as AlertDialog)?.m_View : null;
                    EditText edit = input != null ? View.Walk(input).OfType<EditText>().FirstOrDefault() : Top?.m_Focus as EditText;
                    if (edit == null)
                        throw new ArgumentException("Kein Eingabefeld hat den Fokus");
                    edit.Text = arg;
                    break;
                case "pick":
                    if (!(Top is ListActivity list) || Dialogs.Count > 0 || m_Scan != null)
                        throw new ArgumentException("Keine Liste auf dem Bildschirm");
                    list.ClickItem(int.Parse(arg));
                    break;
                case "ok":
                case "cancel":
                    TopDialog().Answer(verb == "ok");
                    break;
                case "date":
                    string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    DateTime date = DateTime.ParseExact(parts[parts.Length - 1], "d.M.yyyy", CultureInfo.InvariantCulture);
                    if (parts.Length > 1)
                    {
                        if (!(Find(parts[0]) is DatePicker picker))
                            throw new ArgumentException(parts[0] + " ist kein DatePicker");
                        picker.SetByUser(date);
                    }
                    else
                    {
                        if (!(TopDialog() is DatePickerDialog dateDialog))
                            throw new ArgumentException("Kein Datums-Dialog offen");
                        dateDialog.m_Date = date;
                        dateDialog.Answer(true);
                    }
                    break;
                case "time":
                    if (!(TopDialog() is TimePickerDialog timeDialog))
                        throw new ArgumentException("Kein Uhrzeit-Dialog offen");
                    string[] hm = arg.Split(':');
                    timeDialog.m_Hour = int.Parse(hm[0]);
                    timeDialog.m_Minute = int.Parse(hm[1]);
                    timeDialog.Answer(true);
                    break;
                case "scan":
                    CloseScanner(new ZXing.Result(arg, null, null, ZXing.BarcodeFormat.CODE_128));
                    break;
                case "back":
                    if (m_Scan != null)
                        CloseScanner(null);
                    else if (Dialogs.Count > 0)
                        TopDialog().Dismiss();
                    else
                        Top.OnBackPressed();
                    break;
                case "start":
                    StartCommand(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                default:
                    throw new ArgumentException("Unbekannter Befehl: " + verb);
            }
        }

        /// <summary>
        /// start CLASS [--es KEY VALUE] [--ei KEY N]..., as `am start` does.
        /// </summary>
        void StartCommand(string[] words)
        {
            Type type = App.GetTypes().FirstOrDefault(t => t.Name == words[0] && typeof(Activity).IsAssignableFrom(t))
                ?? throw new ArgumentException("Keine Activity " + words[0]);
            var intent = new Intent(Application.s_Current, type);
            for (int i = 1; i + 2 < words.Length; i += 3)
            {
                if (words[i] == "--ei")
                    intent.PutExtra(words[i + 1], int.Parse(words[i + 2]));
                else
                    intent.PutExtra(words[i + 1], words[i + 2]);
            }
            StartActivity(Top, intent, -1);
        }

        Dialog TopDialog()
        {
            return Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] : throw new ArgumentException("Kein Dialog offen");
        }

        /// <summary>
        /// The shown view with the resource name NAME in the window in front: the open dialog, the
        /// scanner, else the top activity.
        /// </summary>
        View Find(string name)
        {
            View root = Dialogs.Count > 0 ? (TopDialog() as AlertDialog)?.m_View : m_Scan != null ? m_Scan.Overlay : Top?.m_Content;
            return (root == null ? null : View.Walk(root).FirstOrDefault(v => v.IsShown && IdName(v.Id) == name))
                ?? throw new ArgumentException("Keine Ansicht " + name + " auf dem Bildschirm");
        }

        internal bool OnScreen(object window)
        {
            return window != null && (window == Top || Dialogs.Contains(window) || window == m_Scan);
        }

        internal void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            // Unlike Android, where startActivity returns before the new activity is created,
            // OnCreate and OnResume run here inside the call. Code after StartActivity therefore
            // already finds the new activity on top, or already gone if it finished itself.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.m_Caller = caller;
            activity.m_RequestCode = requestCode;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
            Activity covered = Top;
            Stack.Add(activity);
            covered?.OnWindowFocusChanged(false);
            activity.Create();
            if (activity.m_Finished)
                return;
            activity.Resume();
            if (activity.m_Finished)
                return;
            if (activity.m_Focus == null && activity.m_Content != null)
                View.Walk(activity.m_Content).FirstOrDefault(v => v.CanTakeFocus)?.RequestFocus();
            if (Top == activity)
                activity.OnWindowFocusChanged(true);
        }

        internal void Finish(Activity activity)
        {
            int index = Stack.IndexOf(activity);
            if (activity.m_Finished || index < 0)
                return;
            activity.m_Finished = true;
            bool wasTop = index == Stack.Count - 1;
            Activity below = index > 0 ? Stack[index - 1] : null;
            Stack.RemoveAt(index);
            Dialogs.RemoveAll(d => d.Owner == activity);
            activity.Destroy();
            if (activity.m_Caller != null && activity.m_RequestCode >= 0 && !activity.m_Caller.m_Finished)
                activity.m_Caller.ActivityResult(activity.m_RequestCode, activity.m_Result, activity.m_ResultData);
            if (Stack.Count == 0)
                Ended = true;
            else if (wasTop && Top == below)
            {
                // The activity below gets only OnResume and window focus, with no OnRestart or
                // OnStart, because the stub has no other life-cycle calls.
                below.Resume();
                below.OnWindowFocusChanged(true);
            }
        }

        internal Task<ZXing.Result> OpenScanner(ZXing.Mobile.MobileBarcodeScanner scanner)
        {
            m_Scan = new ScanRequest(scanner.UseCustomOverlay ? scanner.CustomOverlay : null);
            if (m_Scan.Overlay != null)
                m_Scan.Overlay.m_Window = m_Scan;
            return m_Scan.Result.Task;
        }

        void CloseScanner(ZXing.Result result)
        {
            ScanRequest scan = m_Scan ?? throw new ArgumentException("Kein Scanner offen");
            m_Scan = null;
            scan.Result.SetResult(result);
        }

        internal void ShowToast(string text)
        {
            Toasts.Add(text);
            Notice("Toast: " + text);
        }

        internal void Notice(string text)
        {
            m_Notices.Add(text);
        }

        /// <summary>
        /// The top activity's title and shown views, the open dialogs or the scanner, then the
        /// toasts and broadcasts since the last command.
        /// </summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            if (Top == null)
                sb.AppendLine("(App beendet)");
            else
            {
                sb.AppendLine("== " + Top.Title);
                if (Top.m_Content != null)
                    Print(sb, Top.m_Content);
                foreach (Dialog dialog in Dialogs)
                    dialog.Print(sb);
                if (m_Scan != null)
                {
                    sb.AppendLine("-- Scanner");
                    if (m_Scan.Overlay != null)
                        Print(sb, m_Scan.Overlay);
                }
            }
            foreach (string notice in m_Notices)
                sb.AppendLine(notice);
            m_Notices.Clear();
            return sb.ToString();
        }

        internal void Print(StringBuilder sb, View view)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            if (view is ViewGroup group)
            {
                foreach (View child in group.m_Children)
                    Print(sb, child);
                return;
            }
            string text = view is TextView tv ? tv.Text : view is DatePicker dp ? dp.DateTime.ToString("d.M.yyyy") : "";
            sb.AppendLine((view.IsFocused ? "* " : "  ") + "[" + IdName(view.Id) + "] " + view.GetType().Name + ": " + OneLine(text));
            IListAdapter adapter = (view as ListView)?.Adapter ?? (view as GridView)?.Adapter;
            if (adapter == null)
                return;
            int columns = (view as GridView)?.NumColumns ?? 1;
            var cells = Enumerable.Range(0, adapter.Count).Select(i => RowText(adapter.GetView(i, null, null))).ToList();
            for (int row = 0; row * columns < cells.Count; row++)
                sb.AppendLine("    " + row + ": " + string.Join(" | ", cells.Skip(row * columns).Take(columns)));
        }

        static string RowText(View row)
        {
            return OneLine(View.Walk(row).OfType<TextView>().FirstOrDefault()?.Text ?? "");
        }

        static string OneLine(string text)
        {
            return text.TrimEnd().Replace("\r\n", " / ").Replace("\n", " / ");
        }

        /// <summary>
        /// The resource name of a view id: the app's Resource.Id name, or list and text1 for the
        /// framework's ids.
        /// </summary>
        internal string IdName(int id)
        {
            if (id == Android.Resource.Id.List)
                return "list";
            if (id == Android.Resource.Id.Text1)
                return "text1";
            return id == 0 ? "" : ResourceName("Id", id) ?? id.ToString();
        }

        Type ResourceClass(string kind)
        {
            m_Resource = m_Resource ?? App.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
            return m_Resource?.GetNestedType(kind);
        }

        internal string ResourceName(string kind, int id)
        {
            return ResourceClass(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == id)?.Name;
        }

        internal int ResourceId(string kind, string name)
        {
            FieldInfo field = ResourceClass(kind)?.GetField(name);
            if (field == null)
                throw new Android.Content.Res.Resources.NotFoundException("Resource " + kind + "." + name);
            return (int)field.GetValue(null);
        }

        /// <summary>
        /// The text of a string id, read from Resources/values/*.xml.
        /// </summary>
        internal string GetString(int id)
        {
            if (m_Strings == null)
            {
                m_Strings = new Dictionary<string, string>();
                // Only Resources/values is read, so qualified folders such as a values folder for
                // another language are never chosen.
                foreach (string file in Directory.GetFiles(Path.Combine(AppDir, "Resources", "values"), "*.xml"))
                    foreach (XElement s in XDocument.Load(file).Root.Elements("string"))
                        m_Strings[(string)s.Attribute("name")] = s.Value;
            }
            string name = ResourceName("String", id);
            if (name == null || !m_Strings.TryGetValue(name, out string text))
                throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return text;
        }

        /// <summary>
        /// Builds the views of Resources/layout/NAME.axml, NAME being the app's name for the id.
        /// </summary>
        internal View Inflate(Context context, int id)
        {
            // SimpleListItem1 is the only framework layout built here, as a bare TextView with id
            // text1; any other id must name a layout in the app's Resource class or
            // NotFoundException is thrown.
            if (id == Android.Resource.Layout.SimpleListItem1)
                return new TextView(context) { Id = Android.Resource.Id.Text1 };
            string name = ResourceName("Layout", id);
            string file = name == null ? null : Path.Combine(AppDir, "Resources", "layout", name + ".axml");
            if (file == null || !File.Exists(file))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return Build(context, XDocument.Load(file).Root);
        }

        View Build(Context context, XElement element)
        {
            string typeName = element.Name.LocalName;
            // Element names are looked up only in the stub's Android.Widget and Android.Views, so
            // a fully qualified custom view tag throws instead of being inflated.
            Type type = typeof(View).Assembly.GetType("Android.Widget." + typeName) ?? typeof(View).Assembly.GetType("Android.Views." + typeName)
                ?? throw new InvalidOperationException("Unbekannte Ansicht " + typeName);
            var view = (View)Activator.CreateInstance(type, context);
            // Only the id, text, visibility and focusableInTouchMode attributes are read; sizes,
            // margins and every other attribute are ignored, unlike Android's LayoutInflater.
            string id = (string)element.Attribute(s_Android + "id");
            if (id == "@android:id/list")
                view.Id = Android.Resource.Id.List;
            else if (id == "@android:id/text1")
                view.Id = Android.Resource.Id.Text1;
            else if (id != null)
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            string text = (string)element.Attribute(s_Android + "text");
            if (text != null && view is TextView textView)
                textView.Text = text.StartsWith("@string/") ? GetString(ResourceId("String", text.Substring(8))) : text;
            string visibility = (string)element.Attribute(s_Android + "visibility");
            if (visibility == "invisible")
                view.Visibility = ViewStates.Invisible;
            else if (visibility == "gone")
                view.Visibility = ViewStates.Gone;
            if ((string)element.Attribute(s_Android + "focusableInTouchMode") == "true")
                view.Focusable = view.FocusableInTouchMode = true;
            if (view is ViewGroup group)
                foreach (XElement child in element.Elements())
                    group.AddView(Build(context, child));
            return view;
        }

        /// <summary>
        /// The camera is open and waits for the user's code.
        /// </summary>
        class ScanRequest
        {
            public ScanRequest(View overlay)
            {
                Overlay = overlay;
            }

            public View Overlay { get; }
            public TaskCompletionSource<ZXing.Result> Result { get; } = new TaskCompletionSource<ZXing.Result>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        /// <summary>
        /// Await continuations and posts run on the device's UI thread, between commands.
        /// </summary>
        class UiContext : SynchronizationContext
        {
            readonly Device m_Device;

            public UiContext(Device device)
            {
                m_Device = device;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                m_Device.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }
        }
    }
}
