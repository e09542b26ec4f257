// Stand-in for the Android host API: android.content.SharedPreferences, kept per name in the app's folder
// (shared_prefs/<name>.xml, as on a device) and read back by the next run; java.lang.ClassCastException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }

    [Register("android/content/SharedPreferences", "", "Android.Content.ISharedPreferencesInvoker")]
    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        bool GetBoolean(string key, bool defValue);
    }

    [Register("android/content/SharedPreferences$Editor", "", "Android.Content.ISharedPreferencesEditorInvoker")]
    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor Remove(string key);

        ISharedPreferencesEditor Clear();

        bool Commit();
    }

    public abstract partial class Context
    {
        static readonly Dictionary<string, SharedPreferences> _preferences = new Dictionary<string, SharedPreferences>();

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            var path = System.IO.Path.Combine(AppDir("shared_prefs").AbsolutePath, name + ".xml");
            lock (_preferences)
            {
                if (!_preferences.TryGetValue(path, out var preferences))
                {
                    _preferences[path] = preferences = new SharedPreferences(path);
                }
                return preferences;
            }
        }
    }

    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string _path;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public SharedPreferences(string path)
        {
            _path = path;
            if (System.IO.File.Exists(path))
            {
                foreach (var entry in XDocument.Load(path).Root.Elements())
                {
                    var key = (string)entry.Attribute("name");
                    // Any other element, such as an Android float or set entry, is kept here as
                    // its inner text string, whereas Android reads it back as its own type.
                    _values[key] = entry.Name.LocalName switch
                    {
                        "int" => (int)entry.Attribute("value"),
                        "long" => (long)entry.Attribute("value"),
                        "boolean" => (bool)entry.Attribute("value"),
                        _ => (object)entry.Value,
                    };
                }
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public string GetString(string key, string defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        // A key that holds a value of another type fails as on Android.
        T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }
                return value is T typed ? typed : throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
            }
        }

        void Apply(Dictionary<string, object> changes, bool clear)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        _values.Remove(change.Key);
                    }
                    else
                    {
                        _values[change.Key] = change.Value;
                    }
                }
                var map = new XElement("map", _values.Select(v => v.Value switch
                {
                    int i => new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", i)),
                    long l => new XElement("long", new XAttribute("name", v.Key), new XAttribute("value", l)),
                    bool b => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b)),
                    _ => new XElement("string", new XAttribute("name", v.Key), v.Value.ToString()),
                }));
                new XDocument(map).Save(_path);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _preferences;
            /// <summary>
            /// The editor keeps its changes and its clear flag after a commit, so a second commit
            /// applies them again, whereas Android's editor empties them when it commits.
            /// </summary>
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                // The whole map is written to the file before this returns. A failed write throws,
                // whereas Android's commit gives false.
                _preferences.Apply(_changes, _clear);
                return true;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/ClassCastException", DoNotGenerateAcw = true)]
    public class ClassCastException : RuntimeException
    {
        public ClassCastException(string message)
            : base(message)
        {
        }
    }
}
