/*
 * Edit layer over an IDataObject: reads fall back to the wrapped object, and changes are kept
 * beside it until saved. Field edits live in a map of dirty values and a set of removed names, and
 * every field read checks the removed set first, then the dirty map, then the original. Properties
 * such as Writable, IsFavorite, SyncPermission and ETag hold overrides that return the original's
 * value while unset. Changes to records, links, formatted text, user tags and permissions are
 * tracked separately, and IsDirty combines them. Field edits raise FieldsChanged after the change,
 * with the prior value when one existed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Collection;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Storage;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
	[JsonConverter(typeof(SavingDataObjectConverter))]
	public class SavingDataObject : ISavingDataObject
	{
		/// <summary>
		/// The wrapped object is never replaced; SetGuid and SetReadonlyField are the only members
		/// here that write to it.
		/// </summary>
		private readonly IDataObject _originalDataObject;

		#region Overrides
		public virtual string GGUID => _originalDataObject.GGUID;
		public virtual ObjectTypeName ObjectTypeName => _originalDataObject.ObjectTypeName;
		#endregion Overrides

		public IDataObject OriginalDataObject => _originalDataObject;

		#region Fields

	    /// <summary>
	    /// Field values set since wrapping, keyed by name; a stored null still counts as set and
	    /// dirty.
	    /// </summary>
	    [NotNull]
		private readonly Dictionary<FieldName, object> _dirtyFields = new Dictionary<FieldName, object>();
	    /// <summary>
	    /// Names removed since wrapping. A name is never in both this set and _dirtyFields, because
	    /// SetField and RemoveField each clear the other.
	    /// </summary>
	    [NotNull]
		private readonly HashSet<FieldName> _removedFields = new HashSet<FieldName>();

        public IEnumerable<FieldName> DirtyFieldNames => _dirtyFields.Keys;

	    /// <summary>
	    /// Builds a new dictionary on every read, so fetch it once rather than inside a loop.
	    /// </summary>
	    public ObservableDictionary<FieldName, object> Fields => GenerateFieldsWithDirtyValues();
	    #endregion Fields

		#region AssociatedRecords

		[NotNull]
		private readonly List<IDataObject> _addedRecords = new List<IDataObject>();
		[NotNull]
		private readonly List<IDataObject> _removedRecords = new List<IDataObject>();

		#endregion AssociatedRecords

		public IStreamProvider StreamProvider { get; set; }

		public IReadOnlyList<IDataObject> AddedRecords { get { return _addedRecords; } }

		/// <summary>
		/// Adding a record that is pending removal only cancels that removal. Otherwise the record
		/// goes to the front of the added list, unless a record with the same GGUID is already
		/// there.
		/// </summary>
		public void AddRecord(IDataObject addedRecord)
		{
			var containsInRemoved = _addedRecords.FirstOrDefault(added => added.GGUID.Equals(addedRecord.GGUID));
			var removedObject = _removedRecords.FirstOrDefault(removed => removed.GGUID.Equals(addedRecord.GGUID));

			if (removedObject != null)
			{
				_removedRecords.Remove(removedObject);
				return;
			}

			if (containsInRemoved == null)
			{
				_addedRecords.Insert(0, addedRecord);
			}
		}

	    public void ClearAddedRecords()
	    {
	        _addedRecords.Clear();
	    }

		/// <summary>
		/// Mirror of AddRecord: removing a pending addition only cancels it. Otherwise the record
		/// is appended to the removed list, once per GGUID.
		/// </summary>
		public void RemoveRecord(IDataObject removedRecord)
		{
			var containsInRemoved = _removedRecords.FirstOrDefault(removed => removed.GGUID.Equals(removedRecord.GGUID));
			var addedObject = _addedRecords.FirstOrDefault(added => added.GGUID.Equals(removedRecord.GGUID));

			if (addedObject != null)
			{
				_addedRecords.Remove(addedObject);
				return;
			}

			if (containsInRemoved == null)
			{
				_removedRecords.Add(removedRecord);
			}
		}

		public void ClearRemovedRecords()
		{
			_removedRecords.Clear();
		}

		public IReadOnlyList<IDataObject> RemovedRecords { get { return _removedRecords; } }

		#region Writable
		private bool? _writable;
		public bool Writable
		{
            // While no override is set, this returns the wrapped object's value; setting a value
            // pins it.
            get => _writable ?? _originalDataObject.Writable;
            set => _writable = value;
        }
		#endregion Writable

		#region MaxJournalId
		private int? _maxJournalId;

		public int? MaxJournalId
		{
            get => _maxJournalId ?? _originalDataObject.MaxJournalId;
            set => _maxJournalId = value;
        }
		#endregion MaxJournalId

		#region IsFavorite
		private bool? _isFavoriteOverride;

		public bool IsFavorite
		{
            get => _isFavoriteOverride ?? _originalDataObject.IsFavorite;
            set => _isFavoriteOverride = value;
        }
		#endregion IsFavorite

		#region Permissions
	    /// <summary>
	    /// A new collection is built from the wrapped permissions in the constructor, and
	    /// PermissionsAreDirty compares it with the original without regard to order.
	    /// </summary>
	    public IPermissionCollection Permissions { [NotNull] get; }
		#endregion Permissions

		#region SyncPermission
		private SyncPermission _syncPermission;

		public SyncPermission SyncPermission
		{
			get => _syncPermission ?? _originalDataObject.SyncPermission;
            set
			{
				// Reads the effective value first, so the event's old value is the original's when
				// no override was set yet; assigning null falls back to the original again.
				var oldSyncPermission = SyncPermission;
				_syncPermission = value;
				OnSyncPermissionChanged(oldSyncPermission);
			}
		}

		public event DataObjectParameterChangedEventHandler SyncPermissionChanged;

		public bool ContainsExchangeSyncPermissions { get; set; }
		#endregion SyncPermission

		#region ForeignEditPermission
        private int _foreignEditPermission;

        /// <summary>
        /// This value has no fallback and is kept from construction on; every set raises
        /// ForeignEditPermissionChanged, even when the value is unchanged.
        /// </summary>
        public int ForeignEditPermission
        {
	        get => _foreignEditPermission;
            set
            {
                var oldVaue = _foreignEditPermission;
                _foreignEditPermission = value;
                OnForeignEditPermissionChanged(oldVaue);
            }
        }

        public event DataObjectParameterChangedEventHandler ForeignEditPermissionChanged;

        private void OnSyncPermissionChanged(SyncPermission oldValue)
		{
			SyncPermissionChanged?.Invoke(this, new DataObjectParameterChangedEventArgs(oldValue));
		}

        private void OnForeignEditPermissionChanged(int oldValue)
		{
			ForeignEditPermissionChanged?.Invoke(this, new DataObjectParameterChangedEventArgs(oldValue));
		}
		#endregion ForeignEditPermission

		#region ETag

		private string _etag;

		public string ETag
		{
            // The reformatting applies both to an override and to the original's value.
            get => ReformatEtag(_etag ?? _originalDataObject.ETag);
            set => _etag = value;
        }

		/// <summary>
		/// Keeps the text before the first comma and trims double quotes from it, so "a","b" gives
		/// a. A value with no comma comes back untouched, quotes included.
		/// </summary>
		[CanBeNull]
		private static string ReformatEtag([CanBeNull] string etag)
		{
			if (etag == null)
			{
				return null;
			}
			if (!etag.Contains(","))
			{
				return etag;
			}

			return etag.Split(',').First().Trim(new char[] {'"'});
		}

		#endregion ETag

		#region DirtyLinks

		/// <summary>
		/// Starts as LinkChanges.Empty, and each link call replaces it with a new instance rather
		/// than changing it.
		/// </summary>
		[NotNull] 
		public LinkChanges DirtyLinks { get; private set; } = LinkChanges.Empty;

		#endregion DirtyLinks

		public SavingDataObject([NotNull] IDataObject dataObject)
		{
			_originalDataObject = dataObject;
            // Copies the original value, so ForeignEditPermissionIsDirty starts false; the setter
            // raises its event here, while no handler can be attached yet.
            ForeignEditPermission = dataObject.ForeignEditPermission;
            Permissions = new PermissionCollection(dataObject.Permissions);
        }

		public bool IsDirty
		{
			get
			{
				return IsNewDataObject ||
                    PermissionsAreDirty ||
                    SyncPermissionsAreDirty ||
                    DirtyFieldNames.Any() ||
                    IsFavoriteDirty ||
                    ForeignEditPermissionIsDirty ||
                    IsAssociatedRecordListDirty;
            }
		}

        /// <summary>
        /// A null GGUID counts as new, and that alone makes IsDirty true.
        /// </summary>
        public bool IsNewDataObject { get { return GGUID == null; } }

        /// <summary>
        /// Only an override that differs counts, so setting IsFavorite back to the original's value
        /// clears the dirty state. For example, an original of false with an override of true is
        /// dirty, and an override of false is not.
        /// </summary>
        public bool IsFavoriteDirty => _isFavoriteOverride.HasValue && !_isFavoriteOverride.Value.Equals(_originalDataObject.IsFavorite);

		public bool IsAssociatedRecordListDirty => AddedRecords.Any() || RemovedRecords.Any();

		public bool PermissionsAreDirty => !Permissions.EquivalentIgnoreOrder(_originalDataObject.Permissions);

		/// <summary>
		/// Compares the effective value with the original's, so it is false while no override is
		/// set.
		/// </summary>
		public bool SyncPermissionsAreDirty => SyncPermission != _originalDataObject.SyncPermission;
        private bool ForeignEditPermissionIsDirty => _originalDataObject.ForeignEditPermission != ForeignEditPermission;

        /// <summary>
        /// Writes the GUID straight into the wrapped object and bypasses the dirty map, so no
        /// FieldsChanged event is raised and the field is not marked dirty.
        /// </summary>
        public void SetGuid(GUID newGuid)
		{
            _originalDataObject.SetField(FieldNames.Gguid, newGuid);
		}

		/// <summary>
		/// Uses the same precedence as GetField: a removal wins over a dirty value, and a dirty
		/// value wins over the original.
		/// </summary>
		public bool ContainsField(FieldName fieldName)
		{
			if (_removedFields.Contains(fieldName))
			{
				return false;
			}
            else if (_dirtyFields.ContainsKey(fieldName))
			{
				return true;
			}
		    
            return _originalDataObject.ContainsField(fieldName);
		}

        public virtual void SetField(FieldName fieldName, object value)
        {
            ApplyFieldAndRaiseChangeEvent(fieldName, () =>
            {
                _removedFields.Remove(fieldName);
                _dirtyFields[fieldName] = value;
            });
        }
        
        /// <summary>
        /// Drops any dirty value first, raising FieldsChanged if there was one, then writes to the
        /// wrapped object. The value becomes the new baseline and is not reported as dirty.
        /// </summary>
        public void SetReadonlyField(FieldName fieldName, object fieldValue)
		{
			RevertDirtyField(fieldName);
			_originalDataObject.SetField(fieldName, fieldValue);
		}

		public T GetOriginalField<T>(FieldName fieldName)
		{
            return _originalDataObject.GetField<T>(fieldName);
        }

        public object GetField(FieldName fieldName)
        {
            if (_removedFields.Contains(fieldName))
            {
				return null;
			}
			
            if (_dirtyFields.ContainsKey(fieldName))
			{
				return _dirtyFields[fieldName];
			}

            return _originalDataObject.GetField(fieldName);
        }

        /// <summary>
        /// A dirty null gives default(T); any other dirty value is cast directly, so a value of
        /// another type throws InvalidCastException.
        /// </summary>
        public T GetField<T>(FieldName fieldName)
		{
            if (_removedFields.Contains(fieldName))
			{
				return default(T);
			}
            
            if (_dirtyFields.ContainsKey(fieldName))
			{
			    var value = _dirtyFields[fieldName];
				if (value == null)
				{
					return default(T);
				}
                
			    return (T)value;
			}
            
            return _originalDataObject.GetField<T>(fieldName);
		}

        /// <summary>
        /// A removed field reports true with a null value, while ContainsField reports false for
        /// it.
        /// </summary>
        public bool TryGetField(FieldName fieldName, out object fieldValue)
        {
            if (_removedFields.Contains(fieldName))
            {
                fieldValue = null;
                return true;
            }

            return _dirtyFields.TryGetValue(fieldName, out fieldValue) || _originalDataObject.TryGetField(fieldName, out fieldValue);
        }

        public void RemoveField([NotNull] FieldName fieldName)
        {
            ApplyFieldAndRaiseChangeEvent(fieldName, () =>
            {
                if (_dirtyFields.ContainsKey(fieldName))
                {
                    _dirtyFields.Remove(fieldName);
                }
                _removedFields.Add(fieldName);
            });
        }

        public void RevertDirtyField(FieldName fieldName)
        {
            if (_dirtyFields.ContainsKey(fieldName))
            {
                ApplyFieldAndRaiseChangeEvent(fieldName, () => _dirtyFields.Remove(fieldName));
            }
        }

        /// <summary>
        /// Reads the prior value before running the change, so handlers get the value as it was. A
        /// removed or unknown field raises the event without an old value. The event also fires
        /// when the new value equals the old one.
        /// </summary>
        private void ApplyFieldAndRaiseChangeEvent(FieldName fieldName, [NotNull] Action action)
        {
            object oldvalue = null;
            var hasOldValue = !_removedFields.Contains(fieldName) &&
                              (_dirtyFields.TryGetValue(fieldName, out oldvalue) ||
                              _originalDataObject.TryGetField(fieldName, out oldvalue));

            action();

            if (hasOldValue)
            {
                OnFieldChanged(fieldName, oldvalue);
            }
            else
            {
                OnFieldChanged(fieldName);
            }
        }

	    [NotNull]
		private ObservableDictionary<FieldName, object> GenerateFieldsWithDirtyValues()
		{
		    // Takes the union of original and dirty names, minus the removed ones, and reads each
		    // value through GetField so dirty values win. For example, original {A,B}, dirty {B,C}
		    // and removed {A} give B with its dirty value, plus C.
		    return new ObservableDictionary<FieldName, object>(_originalDataObject.Fields.Keys.Union(_dirtyFields.Keys)
                .Except(_removedFields)
		        .ToDictionary(fieldName => fieldName, GetField));
		}

		/// <summary>
		/// A field that was set and then reverted is no longer dirty, and a removed field is not
		/// counted here.
		/// </summary>
		public bool IsFieldDirty(FieldName fieldName)
		{
			return _dirtyFields.ContainsKey(fieldName);
		}

		public event DataObjectFieldsChangedEventHandler FieldsChanged;

		private void OnFieldChanged(FieldName fieldName)
		{
			var dataObjectFieldChange = new DataObjectFieldChange(fieldName);
			FieldsChanged?.Invoke(this, new DataObjectFieldsChangedEventArgs(new[] { dataObjectFieldChange }));
		}

		private void OnFieldChanged(FieldName fieldName, object oldValue)
		{
			var dataObjectFieldChange = new DataObjectFieldChange(fieldName, oldValue);
            FieldsChanged?.Invoke(this, new DataObjectFieldsChangedEventArgs(new[] { dataObjectFieldChange }));
		}

        #region DirtyLinks

        public bool HasDirtyLinks => DirtyLinks.Any;

        /// <summary>
        /// A null link is ignored; any other link is passed to AddLinks as a one-element sequence.
        /// </summary>
        public void AddLink(LinkObject link)
        {
            if (link == null)
            {
                return;
            }

            AddLinks(link.Yield());
        }

        public void AddLinks(IEnumerable<LinkObject> links)
        {
            // Appends to the pending additions without removing duplicates or cancelling a
            // matching pending removal.
            DirtyLinks = new LinkChanges(DirtyLinks.LinksToAdd.Concat(links), DirtyLinks.LinksToRemove);
        }

        public void RemoveLink(LinkObject link)
        {
            if (link == null)
            {
                return;
            }

            RemoveLinks(link.Yield());
        }

        public void RemoveLinks(IEnumerable<LinkObject> links)
        {
            DirtyLinks = new LinkChanges(DirtyLinks.LinksToAdd, DirtyLinks.LinksToRemove.Concat(links));
        }

        public void RevertDirtyLinks()
        {
            DirtyLinks = LinkChanges.Empty;
        }

        #endregion DirtyLinks

        #region DirtyFormattedTextFields

        [CanBeNull]
        private Dictionary<FieldName, FileWithETag> _formattedTextFieldContentFiles;

        /// <summary>
        /// False before the first content is set and again after ClearDirtyFormattedTextFields.
        /// </summary>
        public bool HasDirtyFormattedTextFields => _formattedTextFieldContentFiles?.Any() == true;

        public IEnumerable<KeyValuePair<FieldName, FileWithETag>> DirtyFormattedTextFields =>
            _formattedTextFieldContentFiles ?? Enumerable.Empty<KeyValuePair<FieldName, FileWithETag>>();

        public void SetFormattedTextFieldContent(FieldName fieldName, ICrossPlatformFile contentFile, string etag = null)
        {
            if (_formattedTextFieldContentFiles == null)
            {
                _formattedTextFieldContentFiles = new Dictionary<FieldName, FileWithETag>();
            }

            // A second call for the same field replaces the earlier file and ETag.
            _formattedTextFieldContentFiles[fieldName] = new FileWithETag(contentFile) {ETag = etag};
        }

        public bool IsFormattedTextFieldDirty(FieldName fieldName)
        {
            return _formattedTextFieldContentFiles != null && _formattedTextFieldContentFiles.ContainsKey(fieldName);
        }

        public void ClearDirtyFormattedTextField(FieldName fieldName)
        {
	        _formattedTextFieldContentFiles?.Remove(fieldName);
        }

        public void ClearDirtyFormattedTextFields()
        {
            _formattedTextFieldContentFiles = null;
        }

	    #endregion DirtyFormattedTextFields

        #region DirtyUserTags

        /// <summary>
        /// Stays false when both sets were given empty lists; a null list counts as no change.
        /// </summary>
        public bool HasDirtyUserTags =>
            _addedUserTags?.Any() == true || _removedUserTags?.Any() == true;

        [NotNull] 
        public IReadOnlyCollection<string> AddedUserTags => _addedUserTags ?? new string[0];

        [NotNull] 
        public IReadOnlyCollection<string> RemovedUserTags => _removedUserTags ?? new string[0];

        [CanBeNull] 
        private IReadOnlyCollection<string> _addedUserTags;

        [CanBeNull] 
        private IReadOnlyCollection<string> _removedUserTags;

        public void SetAddedUserTags(IEnumerable<string> addedTags)
        {
            // Replaces the added tags rather than merging them, and a null argument stores an
            // empty list.
            _addedUserTags = new List<string>(addedTags ?? Enumerable.Empty<string>());
        }

        public void SetRemovedUserTags(IEnumerable<string> removedTags)
        {
            _removedUserTags = new List<string>(removedTags ?? Enumerable.Empty<string>());
        }

        public void ClearDirtyUserTags()
        {
            _addedUserTags = null;
            _removedUserTags = null;
        }

        #endregion DirtyUserTags

        #region TemporaryValues
        
        [CanBeNull]
		private Dictionary<string, object> _temporaryValues;

		/// <summary>
		/// A null or empty key is ignored, and the dictionary is created on first use.
		/// </summary>
		public void SetTemporaryValue([NotNull] string key, object value)
		{
			if (String.IsNullOrEmpty(key))
			{
				return;
			}

			if (_temporaryValues == null)
			{
				_temporaryValues = new Dictionary<string, object>();
			}

			_temporaryValues[key] = value;
		}

		/// <summary>
		/// Returns null for an empty key, a missing key and a stored null alike, so callers cannot
		/// tell these cases apart.
		/// </summary>
		public object GetTemporaryValue(string key)
		{
			if (String.IsNullOrEmpty(key))
			{
				return null;
			}

			object result;
			if (_temporaryValues != null && _temporaryValues.TryGetValue(key, out result))
			{
				return result;
			}

			return null;
		}
        
		#endregion TemporaryValues
	}
}
