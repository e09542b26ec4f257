using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace DorvaLin.AndroidHost
{
    /// <summary>
    /// Does the Android host's part for an app over the Android stand-in, and no more: reads the app's manifest,
    /// creates its application and calls OnCreate, starts the launcher activity, follows the activities the app
    /// starts (through the application's lifecycle callbacks), delivers intents that the manifest's filters take,
    /// and shows what the current activity shows. Everything the app does runs on the main looper, as on a device.
    /// It plays the device's other apps that take what the app hands out (browser, viewer, dialer, mail, share sheet): such an
    /// app comes to the front, shown by its intent, until "back" returns to the app.
    /// </summary>
    public sealed class AndroidHost : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        readonly XElement _application;
        readonly Dictionary<int, string> _idNames = new Dictionary<int, string>();
        readonly List<Activity> _activities = new List<Activity>();
        readonly Handler _main = new Handler(Looper.MainLooper);

        public AndroidHost(string manifestPath)
        {
            var manifest = XDocument.Load(manifestPath).Root;
            Package = (string)manifest.Attribute("package");
            _application = manifest.Element("application");
        }

        public string Package { get; }

        public Application Application { get; private set; }

        /// <summary>The intent of the device's other app in front of the app, or null.</summary>
        public Intent OtherApp { get; private set; }

        /// <summary>The activity in front: the last one resumed that is not finishing.</summary>
        public Activity Current
        {
            get
            {
                lock (_activities)
                {
                    return _activities.LastOrDefault(a => !a.IsFinishing && !a.IsDestroyed);
                }
            }
        }

        /// <summary>
        /// Creates the manifest's application, calls its OnCreate and starts the MAIN/LAUNCHER activity; from then on it
        /// shows the intents that go to the device's other apps.
        /// </summary>
        public void Start()
        {
            // An intent that names no component goes to the app's activity whose manifest filter takes it, as on a device; the
            // device's other apps (a browser, a viewer, a dialer, ...) are the person at the host: the intent is shown, and
            // that app is in front (the app's activity pauses and stops) until "back" or until an activity of the app resumes.
            OtherApps.Started = intent =>
            {
                if (Deliver(intent, "activity") != null)
                {
                    return true;
                }
                Console.WriteLine("-> another app: " + intent.Action + " " + intent.Data);
                OnMain(() =>
                {
                    var front = Current;
                    OtherApp = intent;
                    if (front != null)
                    {
                        new Instrumentation().CallActivityOnPause(front);
                        new Instrumentation().CallActivityOnStop(front);
                    }
                });
                return true;
            };
            OnMain(() =>
            {
                var type = JavaType((string)_application.Attribute(AndroidNs + "name"));
                Application = (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                ReadIdNames(type.Assembly);
                Application.RegisterActivityLifecycleCallbacks(this);
                new Instrumentation().CallApplicationOnCreate(Application);
            });
            var launcher = Components("activity").First(c => Filters(c).Any(f =>
                Values(f, "action", "name").Contains(Intent.ActionMain) && Values(f, "category", "name").Contains(Intent.CategoryLauncher)));
            var intent = new Intent(Application, JavaType((string)launcher.Attribute(AndroidNs + "name")));
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            OnMain(() => Application.StartActivity(intent));
        }

        /// <summary>
        /// Hands an intent to the component whose manifest filter takes it (action, category, scheme, host, path,
        /// MIME type): an activity is started, a receiver gets OnReceive. Returns the component's name, or null.
        /// </summary>
        public string Deliver(Intent intent) => Deliver(intent, "activity", "receiver");

        string Deliver(Intent intent, params string[] kinds)
        {
            foreach (var kind in kinds)
            {
                var component = Components(kind).FirstOrDefault(c => Filters(c).Any(f => Takes(f, intent)));
                if (component == null)
                {
                    continue;
                }
                var type = JavaType((string)component.Attribute(AndroidNs + "name"));
                intent.Component = type;
                if (kind == "activity")
                {
                    OnMain(() => Application.StartActivity(intent));
                }
                else
                {
                    OnMain(() => ((BroadcastReceiver)Activator.CreateInstance(type, true)).OnReceive(Application, intent));
                }
                return type.FullName;
            }
            return null;
        }

        /// <summary>Taps the view with the id (its name in the app's resources), or else with that text, in the current activity.</summary>
        public bool Tap(string id)
        {
            var view = Find(id);
            if (view == null)
            {
                return false;
            }
            OnMain(() => Click(view));
            return true;
        }

        // As a touch on a device: the view or the nearest one around it that takes a tap, or else the list item it is in.
        static void Click(View view)
        {
            for (var touched = view; touched != null; touched = touched.Parent as View)
            {
                // A text field takes the focus at the touch (the field that had it loses it).
                if (touched is EditText && !touched.HasOnClickListeners && !touched.IsFocused && touched.RequestFocus())
                {
                    return;
                }
                if (touched.HasOnClickListeners || touched is CompoundButton)
                {
                    // A view that takes focus in touch mode takes it at the touch, in place of the click.
                    if (touched.Focusable && touched.FocusableInTouchMode && !touched.IsFocused && touched.RequestFocus())
                    {
                        return;
                    }
                    // A finger down and up on its middle, through the views around it and its own touch code: the click
                    // follows from the touch, as on a device (a disabled view takes none).
                    var (x, y) = (touched.Width / 2f, touched.Height / 2f);
                    Fingers(touched, 100, (MotionEventActions.Down, x, y), (MotionEventActions.Up, x, y));
                    return;
                }
                if (touched.Parent is AdapterView list)
                {
                    var position = list.IndexOfChild(touched);
                    list.PerformItemClick(touched, position, position);
                    return;
                }
                // A view that takes its touches itself (the radial menu): a finger down and up on the middle of the
                // item the tapped view is in.
                if (touched != view && touched.GetType().GetMethod("OnTouchEvent").DeclaringType.Assembly != typeof(View).Assembly)
                {
                    var item = view.Parent as View;
                    item.Measure(0, 0);
                    var at = new int[2];
                    var from = new int[2];
                    item.GetLocationInWindow(at);
                    touched.GetLocationInWindow(from);
                    foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                    {
                        touched.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, at[0] - from[0] + item.MeasuredWidth / 2f, at[1] - from[1] + item.MeasuredHeight / 2f, MetaKeyStates.None));
                    }
                    return;
                }
            }
            view.PerformClick();
        }

        /// <summary>A long tap on the view with the id or text: the nearest view around it that takes one, or else the list item it is in.</summary>
        public bool LongTap(string id)
        {
            var view = Find(id);
            if (view == null)
            {
                return false;
            }
            OnMain(() =>
            {
                var touched = view;
                for (; touched != null && !touched.PerformLongClick(); touched = touched.Parent as View)
                {
                    if (touched.Parent is AbsListView list)
                    {
                        var position = list.IndexOfChild(touched);
                        list.PerformItemLongClick(touched, position, position);
                        return;
                    }
                }
                // An item of a list that tells its gestures itself (a table's rows): a finger held on its middle.
                if (touched == null && view.Parent is AndroidX.RecyclerView.Widget.RecyclerView)
                {
                    Fingers(view, 600, (MotionEventActions.Down, view.Width / 2f, view.Height / 2f), (MotionEventActions.Up, view.Width / 2f, view.Height / 2f));
                }
            });
            return true;
        }

        /// <summary>Quick taps, one or more in a row, on the view with the id or text at X, Y of its own (a double tap: two).</summary>
        public bool Touch(string id, float x, float y, int times)
        {
            var view = Find(id);
            if (view == null)
            {
                return false;
            }
            OnMain(() =>
            {
                for (var i = 0; i < times; i++)
                {
                    var down = SystemClock.UptimeMillis();
                    view.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, x, y, MetaKeyStates.None));
                    view.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Up, x, y, MetaKeyStates.None));
                }
            });
            return true;
        }

        /// <summary>A finger down on the view with the id or text at X, Y of its own, moved to X2, Y2 and lifted: each touch goes
        /// down the views around it, as a window hands it on, and a view group that takes it from its children (a pager) ends it.</summary>
        public bool Swipe(string id, float x, float y, float x2, float y2)
        {
            var view = Find(id);
            if (view == null)
            {
                return false;
            }
            OnMain(() => Fingers(view, 100, (MotionEventActions.Down, x, y), (MotionEventActions.Move, x2, y2), (MotionEventActions.Up, x2, y2)));
            return true;
        }

        // Each touch goes down the views around the view, as a window hands it on, and a view group that takes it from its
        // children (a pager) ends it; else the view's own touch code gets it.
        static void Fingers(View view, long held, params (MotionEventActions, float, float)[] touches)
        {
            var around = new List<ViewGroup>();
            for (var group = view.Parent as ViewGroup; group != null; group = group.Parent as ViewGroup)
            {
                around.Insert(0, group);
            }
            var down = SystemClock.UptimeMillis();
            foreach (var (action, ax, ay) in touches)
            {
                // Each view gets the touch at its own pixels (a list finds the item under it).
                MotionEvent TouchOn(View on)
                {
                    var (at, from) = (new int[2], new int[2]);
                    view.GetLocationInWindow(at);
                    on.GetLocationInWindow(from);
                    return MotionEvent.Obtain(down, down + held, action, ax + at[0] - from[0], ay + at[1] - from[1], MetaKeyStates.None);
                }
                var taker = around.FirstOrDefault(group => group.OnInterceptTouchEvent(TouchOn(group)));
                if (taker == null)
                {
                    view.DispatchTouchEvent(TouchOn(view));
                }
                else
                {
                    taker.OnTouchEvent(TouchOn(taker));
                }
            }
        }

        /// <summary>Types the text into the field with the id, in place of what it holds.</summary>
        public bool Type(string id, string text)
        {
            var view = Find(id);
            if (view is NumberPicker picker && int.TryParse(text, out var number))
            {
                OnMain(() => picker.Pick(number));
                return true;
            }
            if (view is DatePicker date && DateTime.TryParseExact(text, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day))
            {
                OnMain(() => date.UpdateDate(day.Year, day.Month - 1, day.Day));
                return true;
            }
            if (view is not TextView field)
            {
                return false;
            }
            OnMain(() => field.TypeText(text));
            return true;
        }

        /// <summary>Presses the keyboard's search key in the field with that id. False without one.</summary>
        public bool Search(string id)
        {
            if (Find(id) is not TextView field)
            {
                return false;
            }
            OnMain(() => field.OnEditorAction(global::Android.Views.InputMethods.ImeAction.Search));
            return true;
        }

        /// <summary>Presses the digit keys of the text on the keyboard; they go to the view in focus. False without one.</summary>
        public bool Keys(string digits)
        {
            var view = OnMain(() => Current?.Window.CurrentFocus);
            if (view == null)
            {
                return false;
            }
            foreach (var key in digits.Where(char.IsAsciiDigit).Select(digit => Keycode.Num0 + (digit - '0')))
            {
                OnMain(() =>
                {
                    view.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, key));
                    view.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, key));
                });
            }
            return true;
        }

        /// <summary>
        /// Calls a method of an object the app hands to the page of the web view in front, as the page's script would
        /// ("NAME.method", the arguments as a JSON array; an object or array goes to a string parameter as its JSON text).
        /// </summary>
        public string CallPage(string target, string argumentsJson)
        {
            var parts = target.Split('.', 2);
            var web = OnMain(() => Roots().Reverse().SelectMany(WebViews).FirstOrDefault(w => w.JavascriptInterfaces.ContainsKey(parts[0])));
            if (web == null || parts.Length < 2)
            {
                return null;
            }
            var pageObject = web.JavascriptInterfaces[parts[0]];
            var method = pageObject.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetCustomAttribute<global::Android.Webkit.JavascriptInterfaceAttribute>() != null);
            var values = System.Text.Json.JsonDocument.Parse(argumentsJson).RootElement.EnumerateArray().ToArray();
            var arguments = method.GetParameters().Select((parameter, i) => parameter.ParameterType == typeof(string)
                ? (values[i].ValueKind == System.Text.Json.JsonValueKind.String ? values[i].GetString() : values[i].GetRawText())
                : System.Text.Json.JsonSerializer.Deserialize(values[i].GetRawText(), parameter.ParameterType)).ToArray();
            return OnMain(() => method.Invoke(pageObject, arguments))?.ToString();
        }

        /// <summary>
        /// Gets a path relative to the http(s) page of the web view in front, as the page's script fetches it (no script
        /// runs in the stand-in's web views): the answer's status and body.
        /// </summary>
        public string FetchPage(string path)
        {
            var web = OnMain(() => Roots().Reverse().SelectMany(WebViews).FirstOrDefault(w => w.Url?.StartsWith("http") == true));
            if (web == null)
            {
                return null;
            }
            var response = web.Fetch(path);
            return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }
        // A tap on a link of the page in front: the web view's client may take it, else the page goes there.
        public bool FollowLink(string url) => OnMain(() =>
        {
            var web = Current?.ContentView is View root ? WebViews(root).FirstOrDefault() : null;
            if (web != null && !(web.WebViewClient?.ShouldOverrideUrlLoading(web, url) ?? false))
            {
                web.LoadUrl(url);
            }
            return web != null;
        });

        static IEnumerable<global::Android.Webkit.WebView> WebViews(View view) =>
            view is global::Android.Webkit.WebView web ? new[] { web }
            : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => WebViews(group.GetChildAt(i)))
            : Enumerable.Empty<global::Android.Webkit.WebView>();

        public void Back()
        {
            if (OtherApp != null)
            {
                // The other app ends and the app's activity comes back.
                OnMain(() =>
                {
                    OtherApp = null;
                    if (Current is Activity front)
                    {
                        var instrumentation = new Instrumentation();
                        instrumentation.CallActivityOnRestart(front);
                        instrumentation.CallActivityOnStart(front);
                        instrumentation.CallActivityOnResume(front);
                    }
                });
                return;
            }
            var current = Current;
            if (current != null)
            {
                OnMain(() => current.OnBackPressed());
            }
        }

        /// <summary>
        /// Turns the device to landscape, as a person turns the phone: the screen becomes 1920 x 1080 px, the configuration
        /// and display metrics say so, the activity in front gets the configuration change (it handles orientation and
        /// screen size changes itself) and its window is laid out at the new size.
        /// </summary>
        public void Rotate() => OnMain(() =>
        {
            var activity = Current;
            var configuration = activity.Resources.Configuration;
            configuration.Orientation = global::Android.Content.Res.Orientation.Landscape;
            activity.Resources.DisplayMetrics.WidthPixels = 1920;
            activity.Resources.DisplayMetrics.HeightPixels = 1080;
            activity.OnConfigurationChanged(configuration);
            activity.Window.DecorView.Measure(View.MeasureSpec.MakeMeasureSpec(1920, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(1080, MeasureSpecMode.Exactly));
            activity.Window.DecorView.Layout(0, 0, 1920, 1080);
        });

        /// <summary>Waits until the condition holds and the main looper has run what was posted before; false after the timeout.</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (OnMain(condition))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>What the current activity shows, as text: its name, then its visible views, one a line, indented by depth.</summary>
        public string Show()
        {
            return OnMain(() =>
            {
                var current = Current;
                var text = new StringBuilder();
                if (OtherApp != null)
                {
                    text.AppendLine("== another app");
                    Describe(OtherApp, 1, text);
                    return text.ToString();
                }
                text.AppendLine("== " + (current == null ? "(no activity)" : current.GetType().Name));
                var seen = new Dictionary<string, int>();
                if (current?.ContentView != null)
                {
                    Describe(current.ContentView, 0, text, seen);
                }
                // Dialogs show over the activity: title, message, their view, then their buttons.
                foreach (var dialog in Dialog.Showing.OfType<AlertDialog>())
                {
                    text.AppendLine("-- dialog: " + dialog.Title);
                    if (!string.IsNullOrEmpty(dialog.Message))
                    {
                        text.AppendLine("  " + dialog.Message);
                    }
                    if (dialog.View != null)
                    {
                        Describe(dialog.View, 1, text, seen);
                    }
                    foreach (var button in DialogButtons(dialog))
                    {
                        text.AppendLine("  [button] " + button.Text);
                    }
                }
                return text.ToString();
            });
        }

        // An intent: its action, data and type, then its extras, one a line (an intent in an extra below it).
        static void Describe(Intent intent, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).AppendLine(string.Join(" ", new[] { intent.Action, intent.Data?.ToString(), intent.Type }.Where(p => p != null)));
            foreach (var key in intent.Extras?.KeySet().ToList() ?? new List<string>())
            {
                var value = intent.Extras.Get(key);
                text.Append(' ', depth * 2 + 2).AppendLine(key + " = " + (value is string[] values ? string.Join(", ", values) : value is Intent ? "" : value));
                if (value is Intent inner)
                {
                    Describe(inner, depth + 2, text);
                }
            }
        }

        void Describe(View view, int depth, StringBuilder text, Dictionary<string, int> seen)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var id = _idNames.TryGetValue(view.Id, out var name) ? "#" + name : null;
            // A second view with the same id is shown as #name.2, and so on (Find takes that form).
            if (id != null)
            {
                seen[id] = seen.TryGetValue(id, out var count) ? count + 1 : 1;
                id += seen[id] > 1 ? "." + seen[id] : "";
            }
            string line = view switch
            {
                // A web view runs no script: its page's URL and load, then the scripts the app gave it, a line each.
                global::Android.Webkit.WebView web => $"[web {id}] {(web.Url?.StartsWith("data:") == true ? web.Url.Split(';', ',')[0] : web.Url)}" + (web.LoadedPage != null ? $"  (loaded: {web.LoadedPage})" : "") + (web.Title != null ? $" {web.Title}" : "")
                    + string.Concat(web.EvaluatedScripts.Select(script => "\n" + new string(' ', depth * 2 + 2) + "script: " + string.Concat(script.Split('\n')[0].Take(160)))),
                DatePicker date => $"[DatePicker {id}] {date.Year:D4}-{date.Month + 1:D2}-{date.DayOfMonth:D2}",
                EditText field => $"[field {id}] {field.Text}" + (string.IsNullOrEmpty(field.Text) && !string.IsNullOrEmpty(field.Hint) ? $"({field.Hint})" : ""),
                CompoundButton check => $"[{(check.Checked ? "x" : " ")}] {id} {check.Text}",
                Button button => $"[button {id}] {button.Text}",
                TextView label when !string.IsNullOrEmpty(label.Text) || id != null => $"{label.Text}" + (id != null ? $"  {id}" : "") + (label.HasOnClickListeners || label.Clickable ? "  (tap)" : "")
                    + ((label.PaintFlags & global::Android.Graphics.PaintFlags.StrikeThruText) != 0 ? "  (struck through)" : ""),
                // A view that takes the keyboard's keys itself (a PIN entry); "(keys)" when they go to it.
                _ when view.OnCheckIsTextEditor() && view is not ViewGroup => $"[{view.GetType().Name} {id}".Trim() + "]" + (view.IsFocused ? "  (keys)" : ""),
                _ when Drawn(view) is string drawn => $"[{view.GetType().Name} {id}".Trim() + "] " + drawn,
                _ when id != null && view is not ViewGroup => $"[{view.GetType().Name} {id}]" + (view.HasOnClickListeners ? "  (tap)" : ""),
                // A view that shows only an icon goes by its description (tap takes it as text).
                _ when !string.IsNullOrEmpty(view.ContentDescription) && view.HasOnClickListeners => $"[{view.ContentDescription}]  (tap)",
                _ => null,
            };
            if (line != null)
            {
                text.Append(' ', depth * 2).AppendLine(line.Trim());
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    Describe(group.GetChildAt(i), line != null ? depth + 1 : depth, text, seen);
                }
            }
        }

        // A view of the app that draws itself shows the texts it draws, " | " between them; one not laid out yet is laid out
        // first at the width of the host's screen (1080 px).
        static string Drawn(View view)
        {
            if (view.GetType().GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType.Assembly == typeof(View).Assembly)
            {
                return null;
            }
            global::Android.Graphics.Canvas canvas;
            try
            {
                if (view.Width == 0)
                {
                    view.Measure(View.MeasureSpec.MakeMeasureSpec(1080, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    // An item of a list goes under the item before it, as the list's layout puts it.
                    var top = view.Parent is AndroidX.RecyclerView.Widget.RecyclerView list && list.IndexOfChild(view) > 0 ? list.GetChildAt(list.IndexOfChild(view) - 1).Bottom : 0;
                    view.Layout(0, top, 1080, top + Math.Max(view.MeasuredHeight, 1));
                }
                // The canvas is of the view's size, as a device's is.
                canvas = new global::Android.Graphics.Canvas(global::Android.Graphics.Bitmap.CreateBitmap(view.Width, view.Height, global::Android.Graphics.Bitmap.Config.Argb8888));
                view.Draw(canvas);
            }
            catch (Exception)
            {
                // A view that cannot draw yet (its data not bound) shows nothing drawn.
                return null;
            }
            return canvas.Texts.Count == 0 ? null : string.Join(" | ", canvas.Texts);
        }

        View Find(string id)
        {
            var parts = id.TrimStart('#').Split('.');
            var number = _idNames.FirstOrDefault(p => p.Value == parts[0]).Key;
            var nth = parts.Length > 1 && int.TryParse(parts[1], out var n) ? n : 1;
            // A view shown as [Class] (without id or text) is found by its class.
            if (parts[0].StartsWith("[") && parts[0].EndsWith("]"))
            {
                return OnMain(() => Roots().SelectMany(root => OfClass(root, parts[0].Trim('[', ']'))).Skip(nth - 1).FirstOrDefault());
            }
            return number != 0
                ? OnMain(() => Roots().SelectMany(root => WithId(root, number)).Skip(nth - 1).FirstOrDefault())
                : OnMain(() => Dialog.Showing.OfType<AlertDialog>().Reverse().SelectMany(DialogButtons).FirstOrDefault(button => button.Text == id)
                    ?? Roots().Reverse().Select(root => FindByText(root, id)).FirstOrDefault(view => view != null));
        }

        // The activity's views, then the views of the dialogs over it (as Show numbers them).
        IEnumerable<View> Roots() =>
            new[] { Current?.ContentView }.Concat(Dialog.Showing.OfType<AlertDialog>().Select(dialog => dialog.View)).Where(view => view != null);

        static IEnumerable<Button> DialogButtons(AlertDialog dialog) =>
            new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }.Select(type => dialog.GetButton((int)type)).Where(button => button != null);

        static IEnumerable<View> WithId(View view, int id) => Visible(view, candidate => candidate.Id == id);

        static IEnumerable<View> OfClass(View view, string name) => Visible(view, candidate => candidate.GetType().Name == name);

        // The visible views under view (itself first) that match, in the order Show lists them.
        static IEnumerable<View> Visible(View view, Func<View, bool> match) =>
            view.Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
            : (match(view) ? new[] { view } : Enumerable.Empty<View>())
                .Concat(view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Visible(group.GetChildAt(i), match)) : Enumerable.Empty<View>());

        // A view without an id (such as a button the app builds in code) is found by the text it shows.
        static View FindByText(View view, string text) =>
            view.Visibility != ViewStates.Visible ? null
            : view is TextView label && label.Text == text || view.ContentDescription == text ? view
            : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(i => FindByText(group.GetChildAt(i), text)).FirstOrDefault(v => v != null)
            : null;

        // The app's view ids by name, from its generated resource class.
        void ReadIdNames(Assembly app)
        {
            var ids = app.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+Id");
            foreach (var field in ids?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0])
            {
                _idNames[(int)field.GetValue(null)] = field.Name;
            }
        }

        IEnumerable<XElement> Components(string kind) => _application.Elements(kind);

        static IEnumerable<XElement> Filters(XElement component) => component.Elements("intent-filter");

        static List<string> Values(XElement filter, string element, string attribute) =>
            filter.Elements(element).Select(e => (string)e.Attribute(AndroidNs + attribute)).Where(v => v != null).ToList();

        // Android's intent resolution: the action must be listed; each category of the intent must be listed; where the
        // filter names schemes, hosts, paths or MIME types, the intent's data and type must match one of each.
        bool Takes(XElement filter, Intent intent)
        {
            if (!Values(filter, "action", "name").Contains(intent.Action))
            {
                return false;
            }
            var categories = Values(filter, "category", "name");
            if (intent.Categories != null && intent.Categories.Any(c => !categories.Contains(c)))
            {
                return false;
            }
            var schemes = Values(filter, "data", "scheme");
            var hosts = Values(filter, "data", "host");
            var prefixes = Values(filter, "data", "pathPrefix");
            var types = Values(filter, "data", "mimeType");
            var uri = intent.Data == null ? null : new Uri(intent.Data.ToString(), UriKind.RelativeOrAbsolute);
            if (schemes.Count > 0 && (uri == null || !uri.IsAbsoluteUri || !schemes.Contains(uri.Scheme)))
            {
                return false;
            }
            if (schemes.Count == 0 && uri != null && uri.IsAbsoluteUri && uri.Scheme != "content" && uri.Scheme != "file")
            {
                return false;
            }
            if (hosts.Count > 0 && !hosts.Contains(uri.Host))
            {
                return false;
            }
            if (prefixes.Count > 0 && !prefixes.Any(p => uri.AbsolutePath.StartsWith(p, StringComparison.Ordinal)))
            {
                return false;
            }
            if (types.Count > 0 != (intent.Type != null))
            {
                return false;
            }
            return types.Count == 0 || types.Any(t => t == "*/*" || t == intent.Type || (t.EndsWith("/*") && intent.Type.StartsWith(t.Substring(0, t.Length - 1))));
        }

        // An app class by its Java name in the manifest: the lower-cased namespace and the class name.
        Type JavaType(string javaName)
        {
            if (javaName.StartsWith("."))
            {
                javaName = Package + javaName;
            }
            // The app's assemblies lie beside the host (DorvaLin.Android.*.dll); nothing loads them before this.
            var types = System.IO.Directory.GetFiles(AppContext.BaseDirectory, "DorvaLin.Android.*.dll")
                .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f))).SelectMany(a => a.GetTypes());
            return types.FirstOrDefault(t => string.Equals(t.Namespace + "." + t.Name, javaName, StringComparison.OrdinalIgnoreCase))
                ?? throw new TypeLoadException("No class " + javaName + " in the app");
        }

        void OnMain(Action action) => OnMain(() => { action(); return true; });

        T OnMain<T>(Func<T> call)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                return call();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _main.Post(() =>
            {
                try
                {
                    done.SetResult(call());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                _activities.Add(activity);
            }
        }

        public void OnActivityResumed(Activity activity)
        {
            OtherApp = null;
            OnActivityCreated(activity, null);
        }

        public void OnActivityDestroyed(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
            }
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }
    }
}
