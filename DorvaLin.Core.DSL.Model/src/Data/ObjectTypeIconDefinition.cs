using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// Definition of icons for an object type, as an immutable data structure. Provides, in case of sub-types, the matchin icon of a sub-type in getters.
    /// </summary>
    public class ObjectTypeIconDefinition : IObjectTypeIconDefinition
    {
        /// <summary>
        /// Created lazily on the first sub-type lookup. Keys ignore case, so "Task" and "task"
        /// share one cached icon.
        /// </summary>
        private readonly ObjectType _objectType;
        private Dictionary<string, CrossCraftyIcon> _recordSubTypeIcons;
        private Dictionary<string, CrossCraftyIcon> _viewKindIcons;

        public CrossCraftyIcon RecordIcon { get; }

        /// <summary>
        /// Gets the view icon for the object type
        /// In this class the view-name in the hash is always equal to the object type name. 
        /// The view icons of the statically calculated view types therefore get the same name 
        /// </summary>

        public CrossCraftyIcon ViewIcon { get; }

        public CrossCraftyIcon LinkWithIcon { get; }

        internal ObjectTypeIconDefinition(ObjectType objectType, string recordIconHash, string viewIconHash, string linkWithIconHash)
        {
            _objectType = objectType;
            RecordIcon = CrossCraftyIcon.CreateRecordIcon(recordIconHash, objectType.Name);
            ViewIcon = CrossCraftyIcon.CreateViewIcon(viewIconHash, objectType.Name);
            LinkWithIcon = CrossCraftyIcon.CreateLinkWithIcon(linkWithIconHash, objectType.Name);
        }

        /// <inheritdoc />
        public CrossCraftyIcon RecordSubTypeIcon(string subType)
        {
            // An empty sub-type must result in the default record icon
            if (string.IsNullOrEmpty(subType))
            {
                return RecordIcon;
            }

            // Both caches are built only when first needed, so object types whose sub-types are
            // never asked for carry no dictionary.
            if (_recordSubTypeIcons == null)
            {
                _recordSubTypeIcons = new Dictionary<string, CrossCraftyIcon>(StringComparer.OrdinalIgnoreCase);
            }

            if (!_recordSubTypeIcons.TryGetValue(subType, out var recordSubTypeIcon))
            {
                // The hash is the record hash plus "_" plus the lower-cased sub-type. For example,
                // "abc" and "Task" give "abc_task". Lower-casing keeps the hash equal for keys the
                // cache treats as equal.
                recordSubTypeIcon = CrossCraftyIcon.CreateRecordSubTypeIcon(CreateSuffixedHash(RecordIcon.Hash, subType.ToLowerInvariant()), _objectType.Name, subType);
                _recordSubTypeIcons[subType] = recordSubTypeIcon;
            }

            return recordSubTypeIcon;
        }

        /// <inheritdoc />
        public CrossCraftyIcon ViewKindIcon(string viewKind)
        {
            // An empty view kind must result in the default view icon 
            if (string.IsNullOrEmpty(viewKind))
            {
                return ViewIcon;
            }

            if (_viewKindIcons == null)
            {
                _viewKindIcons = new Dictionary<string, CrossCraftyIcon>(StringComparer.OrdinalIgnoreCase);
            }

            if (!_viewKindIcons.TryGetValue(viewKind, out var viewKindIcon))
            {
                // Unlike sub-types, view kinds reuse the view hash unchanged; the kind is passed
                // separately.
                viewKindIcon = CrossCraftyIcon.CreateViewKindIcon(ViewIcon.Hash, _objectType.Name, viewKind);
                _viewKindIcons[viewKind] = viewKindIcon;
            }

            return viewKindIcon; 
        }
        
        /// <summary>
        /// A null or empty base hash is returned as is, so a missing record hash never turns into a
        /// bare "_suffix".
        /// </summary>
        private string CreateSuffixedHash(string originalHash, string suffix)
        {
            if (string.IsNullOrEmpty(originalHash))
            {
                return originalHash;
            }

            return originalHash + "_" + suffix;
        }
    }
}
