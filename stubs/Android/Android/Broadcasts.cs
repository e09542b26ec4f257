// Stand-in for the Android host API: broadcasts within the app. An intent that names a receiver class goes to a new
// receiver of it; any other goes to the receivers registered for its action. Receivers run on the main looper.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/IntentFilter", DoNotGenerateAcw = true)]
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action) => _actions.Contains(action);

        readonly List<string> _categories = new List<string>();
        readonly List<string> _dataTypes = new List<string>();

        public void AddCategory(string category) => _categories.Add(category);

        // A MIME type the filter takes; "*/*" or "image/*" take a whole family.
        public void AddDataType(string type) => _dataTypes.Add(type);
    }

    public abstract partial class Context
    {
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((receiver, filter));
            }
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        public virtual void SendBroadcast(Intent intent)
        {
            var context = ApplicationContext;
            List<BroadcastReceiver> targets;
            if (intent.Component != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.Component))
            {
                targets = new List<BroadcastReceiver> { (BroadcastReceiver)Activator.CreateInstance(intent.Component, true) };
            }
            else
            {
                lock (_receivers)
                {
                    targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                }
            }
            var main = new Handler(Looper.MainLooper);
            foreach (var receiver in targets)
            {
                main.Post(() => receiver.OnReceive(context, intent));
            }
        }
    }
}
