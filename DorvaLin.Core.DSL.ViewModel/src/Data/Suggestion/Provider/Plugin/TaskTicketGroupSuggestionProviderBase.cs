/*
 * Base for task suggestions that list groups. It resolves the Task object type, fetches the groups
 * accessible for it, keeps those whose display names appear in the subclass's allowed names, and
 * returns them sorted. Cardinality is always One, custom values are refused, and with no
 * dependencies and a Changed event that drops handlers, the list is never announced as changed.
 * Subclasses only name the field and supply GetAllowedGroupNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    public abstract class TaskTicketGroupSuggestionProviderBase : SuggestionProviderBase
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        protected TaskTicketGroupSuggestionProviderBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        #region --- SuggestionProviderBase ---

        public override ObjectTypeName ObjectTypeName
        {
            get { return ObjectTypeNames.Task; }
        }

        public override bool CustomValueAllowed
        {
            get { return false; }
        }

        public override DependentDataReferences Dependencies
        {
            get { return DependentDataReferences.Empty; }
        }

        public override event EventHandler Changed
        {
            add { }
            remove { }
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            return PossibleValueCardinality.One;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            IEnumerable<ICorePermissionOwner> groups;

            // If the Task object type cannot be resolved, there are no groups to offer.
            if (!TryGetAccessibleGroups(out groups))
                return PossibleValues.Empty;

            // Intersect ignores case, yields each name once and keeps the group's own spelling:
            // groups "Support" and "sales" with allowed "SALES" give "sales". The result is then
            // sorted by current culture, ignoring case.
            return new PossibleValues(groups
                .Select(group => group.DisplayName)
                .Intersect(GetAllowedGroupNames(), StringComparer.OrdinalIgnoreCase)
                .OrderBy(groupName => groupName, StringComparer.CurrentCultureIgnoreCase)
                .Select(groupName => new PossibleValue(groupName)));
        }

        #endregion --- SuggestionProviderBase ---

        private bool TryGetAccessibleGroups(out IEnumerable<ICorePermissionOwner> groups)
        {
            // Assigned so the out parameter is set on the failure path too.
            groups = null;

            ObjectType objectType;
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeName, out objectType))
                return false;

            groups = _corePermissionOwnerRepository.GetAccessible(objectType, CorePermissionOwnerType.Group);

            return true;
        }

        /// <summary>
        /// Names matched case-insensitively against group display names. An empty sequence yields
        /// no suggestions.
        /// </summary>
        protected abstract IEnumerable<string> GetAllowedGroupNames();
    }
}
