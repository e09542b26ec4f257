/*
 * Exposes the strings stored in a data object's Tags field as attached user tags, and hands out
 * editors that write changes straight back into that same string array. The handler and each
 * editor it creates subscribe to the field's ValueChanged event and re-raise it as their own
 * parameterless Changed event. When the field yields no array, reads give empty results and edits
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Tagging
{
    internal class CoreAttachedTagHandler : CoreDataHandlerBase, ICoreTagHandler
    {
        #region CoreAttachedUserTagEditor
        /// <summary>
        /// Works on the same array as the handler, but reads it through the provider delegate on
        /// every access, so each call sees whatever array the field returns at that moment.
        /// </summary>
        private class CoreAttachedUserTagEditor : ICoreUserTagEditor
        {
            private readonly ICoreTagRepository _coreTagRepository;
            private readonly Func<IArrayValue<string>> _dataObjectTagsProvider;
            
            private IArrayValue<string> DataObjectTags => _dataObjectTagsProvider.Invoke();

            public event EventHandler Changed;
            
            /// <summary>
            /// Each stored title becomes an attached user tag; with no array the result is an empty
            /// list, never null.
            /// </summary>
            public IReadOnlyList<ICoreUserTag> Tags => DataObjectTags?.Select(CoreUserTag.CreateAttached).ToArray() ?? Array.Empty<ICoreUserTag>();

            public CoreAttachedUserTagEditor(ICoreTagRepository coreTagRepository,ICoreField tagsField,Func<IArrayValue<string>> dataObjectTagsProvider)
            {
                _coreTagRepository = coreTagRepository;
                _dataObjectTagsProvider = dataObjectTagsProvider;
                tagsField.ValueChanged += OnTagsFieldChanged;
            }

            public async Task<IReadOnlyList<ICoreUserTag>> GetAllTagsAsync()
            {
                // Unlike Tags, this list comes from the repository rather than from the field's
                // array.
                return await _coreTagRepository.GetUserTagsAsync();
            }

            public void Add(string tag)
            {
                Add(CoreUserTag.CreateAttached(tag));
            }

            public void Add(ICoreUserTag tag)
            {
                // Only the title is written, so any other data on the tag object is not kept; with
                // no array this and the other edit methods are no-ops.
                DataObjectTags?.Add(tag.Title);
            }

            public void Remove(ICoreUserTag tag)
            {
                DataObjectTags?.Remove(tag.Title);
            }

            public void Replace(IEnumerable<ICoreUserTag> tags)
            {
                DataObjectTags?.Replace(tags.Select(tag => tag.Title));
            }

            public void Replace(IEnumerable<string> tags)
            {
                DataObjectTags?.Replace(tags);
            }

            public void Clear()
            {
                DataObjectTags?.Clear();
            }

            private void OnTagsFieldChanged(object sender, ValueChangedEventArgs eventArgs)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion


        private IArrayValue<string> DataObjectTags => _tagsField.GetValue<IArrayValue<string>>();

        private readonly ICoreTagRepository _coreTagRepository;

        private readonly ICoreField _tagsField;

        /// <summary>
        /// Re-reads the field on each access, so availability follows the field's current value.
        /// </summary>
        public bool Available => DataObjectTags != null;

        /// <summary>
        /// Editing also needs the owning data object to be in editing mode.
        /// </summary>
        public bool Editable => Available && CoreDataObject.IsEditingObject;

        public bool IsSmart => false;

        public event EventHandler Changed;

        public CoreAttachedTagHandler(ICoreTagRepository coreTagRepository,ICoreDataObject coreDataObject) : base(coreDataObject)
        {
            _coreTagRepository = coreTagRepository;
            // The field is looked up once here, and this same instance is later passed to every
            // editor.
            _tagsField = CoreDataObject[FieldNames.Tags];
            _tagsField.ValueChanged += OnTagsFieldChanged;
        }

        public Task<ICoreTagCollection> GetAllAsync()
        {
            IEnumerable<ICoreTag> tags = DataObjectTags?.Select(CoreUserTag.CreateAttached);
            return Task.FromResult<ICoreTagCollection>(new CoreTagCollection(tags ?? Enumerable.Empty<ICoreTag>()));
        }

        public async Task<ICoreTagCollection> GetFilteredAsync(CoreTagType? type, string source)
        {
            // For example, type null or User with source null or "" returns all tags, while any
            // other type or any non-empty source returns the empty collection.
            return (type == null || type == CoreTagType.User) && string.IsNullOrEmpty(source) ? await GetAllAsync() : CoreTagCollection.Empty;
        }


        public Task<ICoreUserTagEditor> GetUserTagEditorAsync()
        {
            // A new editor is built on each call; the lambda defers reading the array until the
            // editor uses it.
            ICoreUserTagEditor coreUserTagEditor = new CoreAttachedUserTagEditor(_coreTagRepository,_tagsField,()=>DataObjectTags);

            return Task.FromResult(coreUserTagEditor);
        }
        

        private void OnTagsFieldChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
