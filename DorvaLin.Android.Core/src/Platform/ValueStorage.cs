/*
 * Persists primitive key/value pairs in a private shared-preferences file named by a constant.
 * Every write goes through one helper that opens an editor, applies the change and commits it
 * synchronously. Reads check for the key first and turn a stored value of the wrong type into a
 * failed lookup. The preferences object is fetched anew on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Java.Lang;
using DorvaLin.Core.Base.Storage;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Platform
{
    public class ValueStorage : IValueStorage
    {
        private const string PREFERENCE_NAME = "THEPreferences";

        private ISharedPreferences Preferences => Application.Context.GetSharedPreferences(PREFERENCE_NAME, FileCreationMode.Private);

        /// <summary>
        /// Copies the current keys into an array, giving an empty collection when no map is
        /// returned.
        /// </summary>
        public IReadOnlyCollection<string> Keys => Preferences.All?.Keys?.ToArray() ?? Array.Empty<string>();

        public void StoreString(string key, string value)
        {
            EditPreferences(editor => editor.PutString(key, value));
        }

        public void StoreInt(string key, int value)
        {
            EditPreferences(editor => editor.PutInt(key, value));
        }

        public void StoreLong(string key, long value)
        {
            EditPreferences(editor => editor.PutLong(key, value));
        }

        public void StoreBool(string key, bool value)
        {
            EditPreferences(editor => editor.PutBoolean(key, value));
        }

        private void EditPreferences(Action<ISharedPreferencesEditor> editPreferenceAction)
        {
            var editor = Preferences.Edit();

            // Without an editor the change is dropped silently and nothing is written.
            if (editor == null)
            {
                return;
            }

            editPreferenceAction.Invoke(editor);

            // Commit writes synchronously before returning, so a read right after a store sees the
            // new value.
            editor.Commit();
        }

        public bool TryGetString(string key, out string value)
        {
            return TryGetValue(key, prefs => prefs.GetString(key, null), out value);
        }

        public bool TryGetInt(string key, out int value)
        {
            // The fallback values are reached only when the key exists, so they never stand for a
            // missing key.
            return TryGetValue(key, prefs => prefs.GetInt(key, 0), out value);
        }

        public bool TryGetLong(string key, out long value)
        {
            return TryGetValue(key, prefs => prefs.GetLong(key, 0), out value);
        }

        public bool TryGetBool(string key, out bool value)
        {
            return TryGetValue(key, prefs => prefs.GetBoolean(key, false), out value);
        }

        private bool TryGetValue<T>(string key, Func<ISharedPreferences, T> getPreferenceFunc, out T value)
        {
            var prefs = Preferences;

            // if the preferences do not contain this key - no need to surround the code with a try/catch block
            if (!prefs.Contains(key))
            {
                value = default;
                return false;
            }

            try
            {
                value = getPreferenceFunc(prefs);
                // Only a string lookup can come back null here; the value types always count as
                // found.
                return value != null;
            }
            catch (ClassCastException)
            {
                value = default;
                return false;
            }
        }

        public void Delete(string key)
        {
            EditPreferences(editor => editor.Remove(key));
        }

        public void Delete(IEnumerable<string> keys)
        {
            // All removals go into one editor and are applied by a single commit.
            EditPreferences(editor =>
            {
                foreach (var key in keys)
                {
                    editor.Remove(key);
                }
            });
        }

        public void Clear()
        {
            EditPreferences(editor => editor.Clear());
        }
        
    }
}
