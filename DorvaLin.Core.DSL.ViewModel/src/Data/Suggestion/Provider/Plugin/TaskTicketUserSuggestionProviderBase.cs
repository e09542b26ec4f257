/*
 * Suggests users for a task field from the members of a group whose name is read from another
 * field. The subclass names that field through the constructor. That group field is the only
 * dependency, and OnDependenciesChanged raises Changed so the user list is rebuilt whenever the
 * chosen group changes. Suggestions are the group's user members holding rights for the Task
 * object type, sorted by display name. Cardinality is always One, and custom values are refused.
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
    public abstract class TaskTicketUserSuggestionProviderBase : SuggestionProviderBase
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        private readonly FieldName _groupFieldName;

        public TaskTicketUserSuggestionProviderBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICorePermissionOwnerRepository corePermissionOwnerRepository, FieldName groupFieldName)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _groupFieldName = groupFieldName;
            // The getter-only Dependencies can only be set here, so it is built once from the
            // group field name passed in.
            Dependencies = DependentDataReferences.WithFields(_groupFieldName);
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

        public override DependentDataReferences Dependencies { get; }

        public override event EventHandler Changed;

        public override void OnDependenciesChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            return PossibleValueCardinality.One;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            var groupName = dependentFields.GetValue<string>(_groupFieldName);
            // Until a group is chosen there are no users to offer.
            if (string.IsNullOrEmpty(groupName))
                return PossibleValues.Empty;

            IEnumerable<ICorePermissionOwner> members;

            if (!TryGetMembersOfGroup(groupName, out members))
                return PossibleValues.Empty;

            // Sorted by current culture ignoring case. Unlike the group base, no Intersect runs
            // here, so duplicate display names are kept.
            return new PossibleValues(members
                .Select(user => user.DisplayName)
                .OrderBy(userName => userName, StringComparer.CurrentCultureIgnoreCase)
                .Select(userName => new PossibleValue(userName)));
        }

        #endregion --- SuggestionProviderBase ---

        private bool TryGetMembersOfGroup(string groupName, out IEnumerable<ICorePermissionOwner> members)
        {
            // Stays null unless the group is found, so the final null check is the success result.
            members = null;

            ObjectType objectType;
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeName, out objectType))
                return false;

            ICorePermissionOwner group;
            // The group is looked up by display name among the groups accessible for Task. An
            // unknown or inaccessible name leaves members null and returns false.
            if (_corePermissionOwnerRepository.GetAccessible(objectType, CorePermissionOwnerType.Group)
                .TryGetByDisplayName(groupName, out group))
            {
                // A group holding two users, only one with Task rights, plus a member of another
                // type yields just that one user.
                members = group.AllMembers
                    .Where(member => member.Type == CorePermissionOwnerType.User)
                    .Where(member => member.GrantsRightsForObjectType(objectType));
            }

            return members != null;
        }
    }
}
