// Stand-in for the Android host API: what the embedded web app host and the survey frame use beyond the plain web
// view: WebChromeClient's window and file chooser requests (the host's web engine makes none, so the defaults
// refuse them, as Android's do), WebView.WebViewTransport, android.os.Message handed to its target handler,
// StatusBarVisibility (the type Xamarin gives View.SystemUiVisibility; here it converts to and from the
// SystemUiFlags the stand-in's property holds), the date picker dialog (its OK button reports the picker's date),
// a .NET array of Java objects passed where a java.lang.Object is wanted (Xamarin's implicit conversion), the cookie
// store of the CookieManager (cookies kept per host), WebSettings' multiple windows switch and a view's foreground.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    public readonly struct StatusBarVisibility
    {
        readonly SystemUiFlags _flags;

        StatusBarVisibility(SystemUiFlags flags)
        {
            _flags = flags;
        }

        public static implicit operator StatusBarVisibility(SystemUiFlags flags) => new StatusBarVisibility(flags);

        public static implicit operator SystemUiFlags(StatusBarVisibility visibility) => visibility._flags;
    }
}

namespace Android.OS
{
    public partial class Handler
    {
        public virtual void HandleMessage(Message msg)
        {
        }

        // The message is handled on the handler's looper, after what was posted before it.
        public bool SendMessage(Message msg)
        {
            msg.Target = this;
            return Post(() => HandleMessage(msg));
        }
    }

    [Android.Runtime.Register("android/os/Message", DoNotGenerateAcw = true)]
    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public Handler Target { get; set; }

        public void SendToTarget()
        {
            Target.SendMessage(this);
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        // Drawn over the view's content, filling it by default.
        public virtual Android.Graphics.Drawables.Drawable Foreground { get; set; }

        public GravityFlags ForegroundGravity { get; private set; } = GravityFlags.Fill;

        public void SetForegroundGravity(GravityFlags gravity) => ForegroundGravity = gravity;
    }
}

namespace Android.Webkit
{
    public partial class CookieManager
    {
        readonly Dictionary<string, Dictionary<string, string>> _cookies = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        // A cookie "name=value; attributes" for the url's host; a later cookie of the same name replaces it.
        public void SetCookie(string url, string value, IValueCallback callback)
        {
            var host = System.Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : url;
            var pair = value.Split(';')[0];
            var separator = pair.IndexOf('=');
            var name = separator < 0 ? pair.Trim() : pair.Substring(0, separator).Trim();
            lock (_cookies)
            {
                if (!_cookies.TryGetValue(host, out var hostCookies))
                {
                    _cookies[host] = hostCookies = new Dictionary<string, string>();
                }
                hostCookies[name] = pair.Trim();
            }
            callback?.OnReceiveValue(new Java.Lang.Boolean(true));
        }

        public void RemoveAllCookies(IValueCallback callback)
        {
            bool removed;
            lock (_cookies)
            {
                removed = _cookies.Count > 0;
                _cookies.Clear();
            }
            callback?.OnReceiveValue(new Java.Lang.Boolean(removed));
        }
    }

    public partial class WebSettings
    {
        bool _supportMultipleWindows;

        public void SetSupportMultipleWindows(bool support) => _supportMultipleWindows = support;
    }

    public partial class WebChromeClient
    {
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg)
        {
            return false;
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }

        public abstract class FileChooserParams : Java.Lang.Object
        {
        }
    }

    public partial class WebView
    {
        // Carries the web view that shows a window the page asked to open.
        public class WebViewTransport : Java.Lang.Object
        {
            public WebView WebView { get; set; }
        }
    }
}

namespace Android.App
{
    [Android.Runtime.Register("android/app/DatePickerDialog", DoNotGenerateAcw = true)]
    public class DatePickerDialog : AlertDialog
    {
        // Month is zero-based, as Android's.
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.Init(year, monthOfYear, dayOfMonth, null);
            SetButton(DialogButtonType.Positive, "OK", (sender, e) =>
                callBack?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
        }

        public DatePicker DatePicker { get; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int month, int dayOfMonth)
            {
                View = view;
                Year = year;
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public DatePicker View { get; }

            public int Year { get; }

            public int Month { get; }

            public int DayOfMonth { get; }
        }
    }
}

namespace Android.Runtime
{
    // A Java array of objects made from a .NET array.
    public sealed class JavaArray<T> : Java.Lang.Object, IReadOnlyList<T>
    {
        readonly T[] _items;

        public JavaArray(T[] items)
        {
            _items = (T[])items.Clone();
        }

        public int Count => _items.Length;

        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        public static implicit operator Object(Object[] value) => value == null ? null : new Android.Runtime.JavaArray<Object>(value);
    }
}
