using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Permission;
using LorleRix.Backend.Services.Users;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    internal static class UserValue
    {
        /// <summary>
        /// Picks a wrapper from the field definition. A String field qualifies only when its custom
        /// type is User or UserWithCustomValues, and a UserId field always qualifies. Any other
        /// field, including a plain String field, yields null, so callers must check the result.
        /// </summary>
        public static IUserValue Create(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, IBackendUserFieldHandler backendUserFieldHandler, ICoreField coreField)
            => coreField.Definition.FieldType switch
            {
                FieldType.String when coreField.Definition.CustomFieldType == CustomFieldType.User || coreField.Definition.CustomFieldType == CustomFieldType.UserWithCustomValues
                    => new UserValueFromStringField(corePermissionOwnerRepository, corePermissionRoleRepository, backendUserFieldHandler, coreField),
                FieldType.UserId => new UserValueFromUserIdField(corePermissionOwnerRepository, corePermissionRoleRepository, coreField),
                _ => null,
            };

        #region Classes

        /// <summary>
        /// Holds the logic shared by both storage shapes. TValue is the stored form: display-name
        /// text or a nullable id. Subclasses only convert between that form and an owner and decide
        /// what counts as empty, while this class does the writes, keeps the permission role in
        /// step and works out the possible users.
        /// </summary>
        private abstract class UserValueFromField<TValue> : IUserValue, IComplexValue
        {
            protected readonly ICorePermissionOwnerRepository CorePermissionOwnerRepository;
            protected readonly ICorePermissionRoleRepository CorePermissionRoleRepository;
            protected readonly ICoreField CoreField;

            /// <summary>
            /// Used in place of the field definition's suggestion script when filtering possible
            /// users; null means the definition's script applies, if there is one.
            /// </summary>
            private readonly ScriptProperty _suggestionScriptOverride;
            /// <summary>
            /// Built on the first GetPossibleUsersAsync call and reused after that, so each
            /// instance sets up at most one suggestion evaluator.
            /// </summary>
            private UserValuePossibleUserCollectionEvaluator _possibleUsersEvaluator;

            /// <summary>
            /// Id of an owner this instance added to the direct permissions with the field role, so
            /// the next Set removes that entry outright instead of demoting it. Null when the owner
            /// already had a role-less entry that was upgraded instead.
            /// </summary>
            private int? _automaticallyAddedPermissionOwnerIdWithRole;

            public abstract bool SupportsCustomValues { get; }

            /// <summary>
            /// Reads the raw stored value, so custom text that matches no user still counts as a
            /// value.
            /// </summary>
            public bool HasValue => !IsEmptyFieldValue(GetFieldValue());
            public string Username => GetDisplayValue();
            /// <summary>
            /// Resolves against all users on every access, not against the filtered possible users,
            /// so a stored user who is outside the suggestions still resolves.
            /// </summary>
            public ICorePermissionOwner User => FieldValueToOwner(GetFieldValue());

            protected UserValueFromField(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, ICoreField coreField, ScriptProperty suggestionScriptOverride)
            {
                CorePermissionOwnerRepository = corePermissionOwnerRepository;
                CorePermissionRoleRepository = corePermissionRoleRepository;
                CoreField = coreField;
                _suggestionScriptOverride = suggestionScriptOverride;
            }

            protected abstract string GetDisplayValue();
            public abstract Task SetAsync(string username);

            /// <summary>
            /// Looks the id up only among the possible users, which are accessible and
            /// suggestion-filtered; an id outside that set is ignored and the field stays
            /// unchanged.
            /// </summary>
            public async Task SetAsync(int userId)
            {
                var users = await GetPossibleUsersAsync();
                if (users.TryGetById(userId, out var user))
                    Set(user);
            }

            /// <summary>
            /// Same lookup as the id overload, by guid; an unknown guid leaves the field unchanged.
            /// </summary>
            public async Task SetAsync(GUID userGuid)
            {
                var users = await GetPossibleUsersAsync();
                if (users.TryGetByGuid(userGuid, out var user))
                    Set(user);
            }
            /// <summary>
            /// Writes first and adjusts permission roles only when the write succeeded, so on a
            /// read-only field the permissions stay untouched as well.
            /// </summary>
            protected void Set(ICorePermissionOwner corePermissionOwner)
            {
                if (!SetFieldValue(OwnerToFieldValue(corePermissionOwner)))
                    return;

                SetPermissionOwnerRole(corePermissionOwner);
            }

            /// <summary>
            /// A null owner maps to a null stored value in both subclasses; the role step then
            /// removes the old role entries and adds none.
            /// </summary>
            public void Clear()
                => Set(default);

            /// <summary>
            /// Keeps the direct permission entry that carries this field's user role matched to the
            /// field value. It does nothing unless permissions are available and editable and a
            /// role is configured for this object type and field.
            /// </summary>
            private void SetPermissionOwnerRole(ICorePermissionOwner corePermissionOwner)
            {
                var permissions = CoreField.CoreDataObject.Permissions;
                if (!permissions.Available || !permissions.Direct.Editable || !CorePermissionRoleRepository.TryGetUserFieldRole(CoreField.CoreDataObject.ObjectType, CoreField.FieldName, out var role))
                    return;

                // ToArray snapshots the matching entries, because the loop removes and re-adds
                // entries in the same collection it reads.
                foreach (var entry in permissions.Direct.Entries.Where(entry => entry.Role.Equals(role)).ToArray())
                {
                    // An entry this instance created is dropped entirely. Any other entry with the
                    // role is re-added at its level without the role, so that owner keeps access
                    // but loses the field link.
                    if (_automaticallyAddedPermissionOwnerIdWithRole.HasValue && entry.Owner.Id == _automaticallyAddedPermissionOwnerIdWithRole.Value)
                    {
                        permissions.Direct.Remove(entry);
                    }
                    else
                    {
                        permissions.Direct.Remove(entry);
                        permissions.Direct.Set(entry.Owner, entry.Level);
                    }
                }

                // After a Clear (null owner), or when no FullAccess level exists, the old role
                // entries are gone and nothing new is added.
                if (corePermissionOwner == null || !permissions.Direct.TryGetLevel(CoreDirectPermissionLevelType.FullAccess, out var fullAccessLevel))
                    return;

                // An owner who already has a plain entry without a role is upgraded in place, and
                // the tracked id is cleared. A later change then re-adds that owner without the
                // role instead of deleting the entry.
                var alreadyAdded = permissions.Direct.Entries.FirstOrDefault(entry => entry.Owner.Equals(corePermissionOwner) && entry.Role.IsEmpty);
                if (alreadyAdded != null)
                {
                    permissions.Direct.Remove(alreadyAdded);
                    permissions.Direct.Set(alreadyAdded.Owner, role, fullAccessLevel);
                    _automaticallyAddedPermissionOwnerIdWithRole = null;
                }
                else
                {
                    // Example: setting user 7 with no prior entry adds 7 with the role at
                    // FullAccess and records 7. Setting user 9 afterwards removes 7's entry
                    // completely, adds 9 and records 9.
                    permissions.Direct.Set(corePermissionOwner, role, fullAccessLevel);
                    _automaticallyAddedPermissionOwnerIdWithRole = corePermissionOwner.Id;
                }
            }

            /// <summary>
            /// Unfiltered list of all user owners; it is used to decode stored values, not to
            /// choose new ones.
            /// </summary>
            protected ICorePermissionOwnerCollection GetAllUsers()
                => CorePermissionOwnerRepository.GetAll(CorePermissionOwnerType.User);
            public async Task<ICorePermissionOwnerCollection> GetPossibleUsersAsync()
            {
                _possibleUsersEvaluator ??= new UserValuePossibleUserCollectionEvaluator(CorePermissionOwnerRepository, CoreField, _suggestionScriptOverride);
                return await _possibleUsersEvaluator.GetAsync();
            }

            public abstract IUserValue WithScriptedSuggestions(ScriptProperty scriptProperty);
            protected abstract ICorePermissionOwner FieldValueToOwner(TValue fieldValue);
            protected abstract TValue OwnerToFieldValue(ICorePermissionOwner corePermissionOwner);
            protected abstract bool IsEmptyFieldValue(TValue fieldValue);

            protected async Task<ICorePermissionOwner> FindUserByDisplayNameAsync(string displayName)
                => FindUserByDisplayName(await GetPossibleUsersAsync(), displayName);
            /// <summary>
            /// A name containing a backslash is split into domain and display name, so "Dom\Name"
            /// looks up domain "Dom" and name "Name". Only the first two parts are used. Without a
            /// backslash the lookup is by display name alone, and no match gives null.
            /// </summary>
            protected ICorePermissionOwner FindUserByDisplayName(ICorePermissionOwnerCollection users, string displayName)
            {
                var displayNameParts = displayName.Split('\\');
                return displayNameParts.Length > 1
                    ? users.TryGetByDomainAndDisplayName(displayNameParts[0], displayNameParts[1], out var userByDomainAndDisplayName) ? userByDomainAndDisplayName : null
                    : users.TryGetByDisplayName(displayNameParts[0], out var userByDisplayName) ? userByDisplayName : null;
            }
            /// <summary>
            /// Copies the raw stored TValue through the target's handler, not through Set, so no
            /// permission role changes on the target.
            /// </summary>
            public void CopyTo(IFieldHandlerField targetField)
                => targetField.Handler.SetValue<TValue>(targetField, GetFieldValue());

            protected TValue GetFieldValue()
                => CoreField.GetValue<TValue>();
            protected bool SetFieldValue(TValue value)
            {
                // Any right at or below Read blocks the write, and the caller gets false.
                if (CoreField.Right <= FieldRight.Read)
                    return false;

                CoreField.SetValue(value);
                return true;
            }
        }

        /// <summary>
        /// Stores the user as display-name text, prefixed with the domain when prefixing is enabled
        /// for this field.
        /// </summary>
        private sealed class UserValueFromStringField : UserValueFromField<string>
        {
            private readonly IBackendUserFieldHandler _backendUserFieldHandler;

            /// <summary>
            /// Only UserWithCustomValues lets free text be stored when no user matches.
            /// </summary>
            public override bool SupportsCustomValues => CoreField.Definition.CustomFieldType == CustomFieldType.UserWithCustomValues;

            public UserValueFromStringField(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, IBackendUserFieldHandler backendUserFieldHandler, ICoreField coreField)
                : this(corePermissionOwnerRepository, corePermissionRoleRepository, backendUserFieldHandler, coreField, default) { }
            private UserValueFromStringField(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, IBackendUserFieldHandler backendUserFieldHandler, ICoreField coreField, ScriptProperty suggestionScriptOverride)
                : base(corePermissionOwnerRepository, corePermissionRoleRepository, coreField, suggestionScriptOverride)
            {
                _backendUserFieldHandler = backendUserFieldHandler;
            }

            /// <summary>
            /// When the text resolves to a user, the display is rebuilt from that user, so it
            /// follows the current prefixing setting. Otherwise the raw text is shown, and a null
            /// value shows as an empty string.
            /// </summary>
            protected override string GetDisplayValue()
                => User == null ? GetFieldValue() ?? string.Empty : OwnerToFieldValue(User);

            /// <summary>
            /// A name that matches no possible user is stored as raw text only when custom values
            /// are allowed; otherwise it is ignored. The raw write skips Set, so permission roles
            /// stay as they were.
            /// </summary>
            public override async Task SetAsync(string username)
            {
                var user = await FindUserByDisplayNameAsync(username);
                if (user != null)
                {
                    Set(user);
                }
                else if (SupportsCustomValues)
                {
                    SetFieldValue(username);
                }
            }

            /// <summary>
            /// Returns a new wrapper on the same field with its own evaluator and no tracked
            /// auto-added owner; this instance is unchanged.
            /// </summary>
            public override IUserValue WithScriptedSuggestions(ScriptProperty scriptProperty)
                => new UserValueFromStringField(CorePermissionOwnerRepository, CorePermissionRoleRepository, _backendUserFieldHandler, CoreField, scriptProperty);

            protected override ICorePermissionOwner FieldValueToOwner(string fieldValue)
            {
                // An empty text means no user, and the user list is not loaded.
                if (string.IsNullOrEmpty(fieldValue))
                    return null;

                var users = GetAllUsers();
                return FindUserByDisplayName(users, fieldValue);
            }
            /// <summary>
            /// Example: with prefixing enabled, domain "Dom" and display name "Name" give
            /// "Dom\Name". With prefixing off or no domain the result is just "Name".
            /// FindUserByDisplayName splits the same format when reading it back.
            /// </summary>
            protected override string OwnerToFieldValue(ICorePermissionOwner corePermissionOwner)
            {
                if (corePermissionOwner == null)
                    return null;

                if (!_backendUserFieldHandler.DomainPrefixingEnabledForField(CoreField.CoreDataObject.ObjectTypeName, CoreField.FieldName) || string.IsNullOrEmpty(corePermissionOwner.DomainName))
                    return corePermissionOwner.DisplayName;

                return $"{corePermissionOwner.DomainName}\\{corePermissionOwner.DisplayName}";
            }

            protected override bool IsEmptyFieldValue(string fieldValue)
                => string.IsNullOrEmpty(fieldValue);
        }

        /// <summary>
        /// Stores the user's numeric id; null means no user.
        /// </summary>
        private sealed class UserValueFromUserIdField : UserValueFromField<int?>
        {
            public override bool SupportsCustomValues => false;

            public UserValueFromUserIdField(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, ICoreField coreField) 
                : this(corePermissionOwnerRepository, corePermissionRoleRepository, coreField, default) { }
            private UserValueFromUserIdField(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICorePermissionRoleRepository corePermissionRoleRepository, ICoreField coreField, ScriptProperty suggestionScriptOverride)
                : base(corePermissionOwnerRepository, corePermissionRoleRepository, coreField, suggestionScriptOverride) { }

            /// <summary>
            /// An id that matches no user shows as empty even though HasValue stays true.
            /// </summary>
            protected override string GetDisplayValue()
                => User?.DisplayName ?? string.Empty;

            /// <summary>
            /// There is no custom-value fallback here: an unmatched name leaves the field
            /// unchanged.
            /// </summary>
            public override async Task SetAsync(string username)
            {
                var user = await FindUserByDisplayNameAsync(username);
                if (user != null)
                    Set(user);
            }

            public override IUserValue WithScriptedSuggestions(ScriptProperty scriptProperty)
                => new UserValueFromUserIdField(CorePermissionOwnerRepository, CorePermissionRoleRepository, CoreField, scriptProperty);

            /// <summary>
            /// Null, or an id unknown among all users, resolves to no owner.
            /// </summary>
            protected override ICorePermissionOwner FieldValueToOwner(int? fieldValue)
                => fieldValue.HasValue && GetAllUsers().TryGetById(fieldValue.Value, out var user) ? user : default;
            protected override int? OwnerToFieldValue(ICorePermissionOwner corePermissionOwner)
                => corePermissionOwner?.Id;

            protected override bool IsEmptyFieldValue(int? fieldValue)
                => !fieldValue.HasValue;
        }

        /// <summary>
        /// Works out the users offered for a field: the user owners accessible for the object's
        /// type, narrowed by the suggestion script when one exists.
        /// </summary>
        private class UserValuePossibleUserCollectionEvaluator
        {
            private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

            private readonly ICoreField _coreField;
            private readonly ScriptProperty _suggestionScriptOverride;
            /// <summary>
            /// Created on the first scripted call with change listening disabled, then reused by
            /// later calls on this instance.
            /// </summary>
            private IValueEvaluator<object[]> _suggestionScriptEvaluator;

            public UserValuePossibleUserCollectionEvaluator(ICorePermissionOwnerRepository corePermissionOwnerRepository, ICoreField coreField, ScriptProperty suggestionScriptOverride)
            {
                _corePermissionOwnerRepository = corePermissionOwnerRepository;
                _coreField = coreField;
                _suggestionScriptOverride = suggestionScriptOverride;
            }

            public async Task<ICorePermissionOwnerCollection> GetAsync()
            {
                // The accessible list is fetched again on every call, not cached.
                var allUsers = _corePermissionOwnerRepository.GetAccessible(_coreField.CoreDataObject.ObjectType, CorePermissionOwnerType.User);
                return await FilterUsersAsync(allUsers);
            }

            private async Task<ICorePermissionOwnerCollection> FilterUsersAsync(ICorePermissionOwnerCollection allUsers)
            {
                // Without an override or a definition script, every accessible user is possible.
                if (_suggestionScriptOverride == null && _coreField.Definition.SuggestionScript == null)
                    return allUsers;

                // Any failure while creating or running the script falls back to the full
                // accessible list instead of offering no users.
                try
                {
                    _suggestionScriptEvaluator ??= _coreField.CoreDataObject.CreateStandaloneScriptEvaluator<object[]>(_suggestionScriptOverride ?? _coreField.Definition.SuggestionScript, ScriptEvaluatorOptions.DisableChangeListening);

                    var suggestions = await _suggestionScriptEvaluator.GetValueAsync();
                    // A null script result means no filtering, which is not the same as an empty
                    // array; an empty array gives an empty collection.
                    if (suggestions == null)
                        return allUsers;

                    // The result follows the order of the script's entries and keeps only entries
                    // that match accessible users.
                    return new CorePermissionOwnerCollection(FilterUsers(allUsers, suggestions).ToArray());
                }
                catch
                {
                    return allUsers;
                }
            }
            /// <summary>
            /// Accepts script owner objects, ints, doubles truncated to int (12.9 becomes 12) and
            /// display-name strings. Strings match by plain display name only, without splitting a
            /// domain. Other types and unknown values are skipped.
            /// </summary>
            private IEnumerable<ICorePermissionOwner> FilterUsers(ICorePermissionOwnerCollection allUsers, object[] suggestions)
            {
                foreach (var obj in suggestions)
                {
                    if (obj is ScriptPermissionOwner scriptPermissionOwner && allUsers.TryGetById(scriptPermissionOwner.Id, out var corePermissionOwnerById))
                    {
                        yield return corePermissionOwnerById;
                        continue;
                    }

                    if (obj is int i && allUsers.TryGetById(i, out var corePermissionOwner))
                    {
                        yield return corePermissionOwner;
                        continue;
                    }

                    if (obj is double d && allUsers.TryGetById((int)d, out var corePermissionOwnerByDouble))
                    {
                        yield return corePermissionOwnerByDouble;
                        continue;
                    }

                    if (obj is string s && allUsers.TryGetByDisplayName(s, out var corePermissionOwnerByName))
                        yield return corePermissionOwnerByName;
                }
            }
        }
        #endregion
    }
}
