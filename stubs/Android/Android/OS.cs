// Stand-in for the Android host API: android.os (Parcel, Parcelable, Bundle, Build, SystemClock, Looper, Handler, HandlerThread); a looper runs the actions posted to it on its own thread.
using System;
using Android.Runtime;

namespace Android.OS
{
    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }

    [Register("android/os/Parcelable", "", "Android.OS.IParcelableInvoker")]
    public interface IParcelable : IJavaObject
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
    }

    [Register("android/os/Parcelable$Creator", "", "Android.OS.IParcelableCreatorInvoker")]
    public interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);

        Java.Lang.Object[] NewArray(int size);
    }

    [Register("android/os/Parcel", DoNotGenerateAcw = true)]
    public sealed class Parcel : Java.Lang.Object
    {
        internal Parcel(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.OS
{
    // A bundle keeps what is put in it, by key.
    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly System.Collections.Generic.Dictionary<string, object> _values = new System.Collections.Generic.Dictionary<string, object>();

        public Bundle()
        {
        }

        public bool IsEmpty => _values.Count == 0;

        public int Size() => _values.Count;

        public System.Collections.Generic.ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => key != null && _values.ContainsKey(key);

        public void Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public void PutString(string key, string value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutLong(string key, long value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutBundle(string key, Bundle value) => _values[key] = value;

        public void PutIntArray(string key, int[] value) => _values[key] = value;

        public void PutStringArray(string key, string[] value) => _values[key] = value;

        public void PutByteArray(string key, byte[] value) => _values[key] = value;

        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);

        public int[] GetIntArray(string key) => Get<int[]>(key, null);

        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public string GetString(string key) => Get<string>(key, null);

        public string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public int GetInt(string key) => Get(key, 0);

        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);

        public long GetLong(string key) => Get(key, 0L);

        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);

        public bool GetBoolean(string key) => Get(key, false);

        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);

        public Bundle GetBundle(string key) => Get<Bundle>(key, null);

        public Java.Lang.Object GetParcelable(string key) => Get<IParcelable>(key, null) as Java.Lang.Object;

        public int DescribeContents() => 0;

        /// <summary>
        /// Android writes the bundle's entries into the parcel, but this stub writes nothing, so a
        /// parcel built from it carries none of the bundle's values.
        /// </summary>
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
        }

        public object Get(string key) => key != null && _values.TryGetValue(key, out var value) ? value : null;

        T Get<T>(string key, T defaultValue)
        {
            return key != null && _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        /// <summary>
        /// Android reads the manufacturer and model from the device's build properties, but this
        /// stub returns fixed strings.
        /// </summary>
        public static string Manufacturer => "DorvaLin";

        public static string Model => "Stand-in";

        public static class VERSION
        {
            // The stand-in reports the newest API level that the files test for.
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;

            public static string Release => "14";
        }
    }

    public static class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch _sinceStart = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// Android counts milliseconds since boot, not counting deep sleep, but this stub counts
        /// from the first use of this class in the process.
        /// </summary>
        public static long UptimeMillis() => _sinceStart.ElapsedMilliseconds;

    }

    // A looper runs the actions posted to it one after another on its own thread.
    [Register("android/os/Looper", DoNotGenerateAcw = true)]
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Lazy<Looper> _main = new Lazy<Looper>(() => new Looper("main"));

        [ThreadStatic]
        static Looper _current;

        readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
        readonly System.Threading.Thread _thread;

        Looper(string name)
        {
            _thread = new System.Threading.Thread(Loop) { IsBackground = true, Name = name };
            _thread.Start();
        }

        /// <summary>
        /// In Android the main looper runs on the app's main thread, but here it is a separate
        /// background thread that starts the first time this property is read.
        /// </summary>
        public static Looper MainLooper => _main.Value;

        public static Looper MyLooper() => _current;

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        internal static Looper Create(string name) => new Looper(name);

        internal void Enqueue(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(action);
            }
        }

        // Takes no more actions; the loop ends after the ones already queued.
        public void Quit() => _queue.CompleteAdding();

        internal void Join()
        {
            if (System.Threading.Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
        }

        void Loop()
        {
            _current = this;
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                action();
            }
        }
    }

    [Register("android/os/Handler", DoNotGenerateAcw = true)]
    public partial class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        /// <summary>
        /// Android returns false when the looper is quitting, but this stub always returns true,
        /// even when Enqueue drops the action.
        /// </summary>
        public bool Post(Action action)
        {
            Looper.Enqueue(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            // Android queues the message at once with a due time, but here a timer adds it only
            // after the delay, so it goes behind anything posted meanwhile and can still be
            // dropped if the looper quits first.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Looper.Enqueue(action));
            return true;
        }
    }

    [Register("android/os/HandlerThread", DoNotGenerateAcw = true)]
    public class HandlerThread : Java.Lang.Object
    {
        readonly string _name;

        public HandlerThread(string name)
        {
            _name = name;
        }

        public Looper Looper { get; private set; }

        public void Start()
        {
            Looper = Looper.Create(_name);
        }

        // Ends the looper once what was posted before has run.
        public bool QuitSafely()
        {
            Looper?.Quit();
            return Looper != null;
        }

        public void Join()
        {
            Looper?.Join();
        }
    }
}
