/*
 * Holds everything one watch page render needs: the form being rendered, an optional imported data
 * object, named mass data sets, typed options and page focus conditions. Each collection is
 * created on first write, and the matching getters treat a never-written collection as empty,
 * returning false or an empty sequence. The Hash property is recomputed on every read from the
 * update user and update timestamp of the imported object and of every mass data object, so it
 * changes whenever any of those values change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.Focus;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Rendering.Context
{
    /// <summary>
    /// The default <see cref="IWatchRenderingContext"/> implementation.
    /// </summary>
    public class WatchRenderingContext : IWatchRenderingContext
    {
        /// <summary>
        /// The single imported data object; null until SetDataObject is called, and also the first
        /// input to the hash.
        /// </summary>
        private ICoreDataObject _imported;
        /// <summary>
        /// Mass data sets keyed by name; stays null until the first SetMassData call.
        /// </summary>
        private Dictionary<string, ICoreMassData> _massData;
        /// <summary>
        /// Options are stored boxed and converted to the requested type only when read back in
        /// TryGetOption.
        /// </summary>
        private Dictionary<string, object> _options;
        /// <summary>
        /// Focus conditions kept in the order they were added.
        /// </summary>
        private List<WatchPageFocusCondition> _focusConditions;

        /// <inheritdoc />
        public FormDefinition CurrentForm { get; }

        /// <inheritdoc />
        public string Hash => CreateHashFromDataObjects();

        /// <inheritdoc />
        public IEnumerable<WatchPageFocusCondition> PageFocusConditions => _focusConditions ?? Enumerable.Empty<WatchPageFocusCondition>();

        /// <summary>
        /// Creates a new instance of the <see cref="WatchRenderingContext"/> class.
        /// </summary>
        /// <param name="currentForm">
        /// The <see cref="FormDefinition"/> of the current form.
        /// Used to render the page.
        /// </param>
        public WatchRenderingContext(FormDefinition currentForm)
        {
            CurrentForm = currentForm;
        }

        /// <inheritdoc />
        public void SetDataObject(ICoreDataObject coreDataObject)
        {
            // Replaces any earlier object; passing null makes TryGetDataObject return false and
            // drops the object from the hash.
            _imported = coreDataObject;
        }

        /// <inheritdoc />
        public void SetMassData(string name, ICoreMassData coreMassData)
        {
            if(_massData == null)
            {
                _massData = new Dictionary<string, ICoreMassData>();
            }

            // The indexer overwrites an existing entry with the same name instead of throwing as
            // Add would.
            _massData[name] = coreMassData;
        }

        /// <inheritdoc />
        public bool TryGetDataObject(out ICoreDataObject coreDataObject)
        {
            coreDataObject = _imported;
            return coreDataObject != null;
        }

        /// <inheritdoc />
        public bool TryGetMassData(string name, out ICoreMassData coreMassData)
        {
            // The out parameter must be assigned before the early return below.
            coreMassData = null;

            if (_massData == null)
            {
                return false;
            }

            return _massData.TryGetValue(name, out coreMassData);
        }

        /// <inheritdoc />        
        public void SetOption<T>(string key, T value)
        {
            if (_options == null)
            {
                _options = new Dictionary<string, object>();
            }

            _options[key] = value;
        }

        /// <inheritdoc />
        public bool TryGetOption<T>(string key, out T value)
        {
            value = default(T);

            if (_options == null)
            {
                return false;
            }

            if (!_options.TryGetValue(key, out var obj))
            {
                return false;
            }

            // Conversion uses the invariant culture, so a stored string "true" can be read back as
            // bool true, and a stored bool false read as string gives "False".
            value = (T)Convert.ChangeType(obj, typeof(T), CultureInfo.InvariantCulture);

            return true;
        }

        /// <inheritdoc />
        public void AddPageFocusCondition(WatchPageFocusCondition condition)
        {
            if(_focusConditions == null)
            {
                _focusConditions = new List<WatchPageFocusCondition>();
            }

            _focusConditions.Add(condition);
        }

        /// <summary>
        /// Concatenates "user;ticks" segments for the imported object first, then for each mass
        /// data object, and hashes the result with MD5.
        /// </summary>
        private string CreateHashFromDataObjects()
        {
            var hashFields = new StringBuilder();

            if (_imported != null)
            {
                hashFields.Append(GetHashFields(_imported));
            }

            // Flattens all mass data sets into one sequence of objects; the null-conditional
            // operators cover the case where no mass data was ever set.
            var massDataCoreDataObjects = _massData?.Values?.SelectMany(massData => massData.Objects);
            if (massDataCoreDataObjects != null)
            {
                foreach (var coreDataObject in massDataCoreDataObjects)
                {
                    hashFields.Append(GetHashFields(coreDataObject));
                }
            }

            // When no object contributed a segment, the result is null rather than the hash of an
            // empty string.
            if (hashFields.Length == 0)
            {
                return null;
            }

            using (var md5 = MD5.Create())
            {
                // BitConverter yields uppercase hex pairs joined by dashes; removing the dashes
                // leaves 32 hex characters for the 16-byte digest.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(hashFields.ToString()))).Replace("-", "");
            }
        }

        private string GetHashFields(ICoreDataObject dataObject)
        {
            var updateUserField = dataObject[FieldNames.UpdateUser].GetValue<string>();
            var updateTimeStampField = dataObject[FieldNames.UpdateTimestamp].GetValue<DateTime?>();

            // An object missing either the user or the timestamp contributes an empty segment and
            // so has no effect on the hash.
            if (string.IsNullOrEmpty(updateUserField) || !updateTimeStampField.HasValue)
            {
                return string.Empty;
            }

            // For example, user "u1" with a timestamp of 42 ticks gives "u1;42"; segments are
            // appended with no separator between objects.
            return string.Format("{0};{1}", updateUserField, updateTimeStampField.Value.Ticks);
        }
    }
}
