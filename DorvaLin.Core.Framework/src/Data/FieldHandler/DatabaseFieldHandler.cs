/*
 * Decides, for fields stored directly on a data object, whether they are locked and what right the
 * user has, reads and writes their values through DataObjectValueConverter, and reports whether
 * they are dirty. Each public method taking an IFieldHandlerField unpacks its data object, type
 * definition, definition or name and forwards to an internal overload. Locking comes from readonly
 * rules whose flag column is true in the object's original values. Rights above Read are capped at
 * Read for address fields linked to an organisation or contact when that kind of record may not
 * edit them. The handler keeps no per-field state, so one lazily created instance is shared.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    internal sealed class DatabaseFieldHandler : IDatabaseFieldHandler
    {
        private static DatabaseFieldHandler _instance;
        /// <summary>
        /// Created on first access; the private constructor leaves this property as the only way to
        /// get a handler.
        /// </summary>
        public static DatabaseFieldHandler Instance => _instance ?? (_instance = new DatabaseFieldHandler());

        /// <summary>
        /// Null means this handler imposes no input state of its own.
        /// </summary>
        public FieldInputState? InputStateOverride => null;

        private DatabaseFieldHandler()
        {
        }

        public bool IsLocked(IFieldHandlerField field)
        {
            return IsLocked(field.DataObject, field.ObjectTypeDefinition, field.Definition);
        }

        internal bool IsLocked(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            // Locked when any rule covering this field names a flag column that was originally
            // true; with no matching rules, Any over the empty sequence gives false.
            return GetReadonlyColumnNames(objectTypeDefinition, fieldDefinition).Any(isReadonlyColumnName => IsColumnReadonly(dataObject, isReadonlyColumnName));
        }

        public FieldRight GetRight(IFieldHandlerField field)
        {
            return GetRight(field.DataObject, field.ObjectTypeDefinition, field.Definition);
        }

        internal FieldRight GetRight(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            if (fieldDefinition == null)
                return FieldRight.NoRight;

            // A right at or below Read is returned as is, because the address check below can only
            // lower a right to Read; for example NoRight stays NoRight.
            if (fieldDefinition.Right <= FieldRight.Read)
                return fieldDefinition.Right;

            // Only fields of Address objects that carry an address field relation can be
            // downgraded.
            if (HasAddressFieldRelations(objectTypeDefinition, fieldDefinition) && !IsEditableAddressField(dataObject, objectTypeDefinition, fieldDefinition))
                return FieldRight.Read;

            return fieldDefinition.Right;
        }

        private static bool HasAddressFieldRelations(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            return objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Address && fieldDefinition.AddressFieldRelation != null;
        }

        private static bool IsEditableAddressField(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            // Organisation is tested before contact, and a missing relation counts as editable.
            if (IsOrganisation(dataObject, objectTypeDefinition))
                return fieldDefinition.AddressFieldRelation?.EditableForOrganisations ?? true;

            if (IsContactPerson(dataObject, objectTypeDefinition))
            {
                var canEditAddress = fieldDefinition.AddressFieldRelation?.EditableForContacts ?? true;

                var isSynchronized = fieldDefinition.AddressFieldRelation?.Synchronized ?? false;
                var keepAddressSynced = dataObject.GetField<bool?>(FieldNames.Address.KeepSynchronized) ?? false;

                // For example, EditableForContacts true, Synchronized true and KeepSynchronized
                // true give false here, so GetRight returns Read.
                var isControllingAddressSync = isSynchronized && keepAddressSynced;

                return canEditAddress && !isControllingAddressSync;
            }

            // Records that are neither organisation nor contact stay editable.
            return true;
        }

        private static bool IsContactPerson(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition)
        {
            // Two schemas are recognised: the IsCompany/IsContact pair, or IsOrganisation with
            // PrimaryOrganisation. In the first, null flags default to true, so a record with both
            // flags null is neither contact nor organisation.
            if (objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsCompany) && objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsContact))
            {
                var isCompany = dataObject.GetField<bool?>(FieldNames.Address.IsCompany) ?? true;
                var isContact = dataObject.GetField<bool?>(FieldNames.Address.IsContact) ?? true;
                return isContact && !isCompany;
            }
            if (objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsOrganisation) && objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.PrimaryOrganisation))
            {
                var isOrganisation = dataObject.GetField<bool?>(FieldNames.Address.IsOrganisation) ?? false;
                var hasPrimaryOrganisation = dataObject.GetField<string>(FieldNames.Address.PrimaryOrganisation);

                // A person counts as a contact only when linked to a non-empty primary
                // organisation.
                return !isOrganisation && !string.IsNullOrEmpty(hasPrimaryOrganisation);
            }

            return false;
        }

        private static bool IsOrganisation(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition)
        {
            if (objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsCompany) && objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsContact))
            {
                var isCompany = dataObject.GetField<bool?>(FieldNames.Address.IsCompany) ?? true;
                var isContact = dataObject.GetField<bool?>(FieldNames.Address.IsContact) ?? true;
                return !isContact && isCompany;
            }
            // This schema needs only the IsOrganisation flag; a null value means not an
            // organisation.
            if (objectTypeDefinition.Fields.ContainsKey(FieldNames.Address.IsOrganisation))
            {
                return dataObject.GetField<bool?>(FieldNames.Address.IsOrganisation) ?? false;
            }

            return false;
        }

        private static IEnumerable<FieldName> GetReadonlyColumnNames(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            //all readonly columns connected to this column
            return objectTypeDefinition.ReadonlyColumnRules?.Where(rule => rule.Columns.Contains(fieldDefinition.FieldName)).Select(rule => rule.IsReadonlyColumnName).Distinct()
                   ?? Enumerable.Empty<FieldName>();
        }

        private static bool IsColumnReadonly(IDataObject dataObject, FieldName isReadonlyColumnName)
        {
            // Reads the original value, so a flag edited but not yet saved does not change
            // locking; objects that are not ISavingDataObject are never locked.
            return (dataObject as ISavingDataObject)?.GetOriginalField<bool?>(isReadonlyColumnName) == true;
        }

        public T GetValue<T>(IFieldHandlerField field)
        {
            return GetValue<T>(field.DataObject, field.Definition);
        }

        internal T GetValue<T>(IDataObject dataObject, IFieldDefinition fieldDefinition)
        {
            // An absent field yields default(T) without calling the converter.
            if (!dataObject.TryGetField(fieldDefinition.FieldName, out var dbValueObject))
                return default;

            return DataObjectValueConverter.UnwrapValue<T>(dbValueObject, fieldDefinition);
        }

        public void SetValue<T>(IFieldHandlerField field, T value)
        {
            SetValue(field.DataObject, field.Definition, value);
        }

        internal void SetValue<T>(IDataObject dataObject, IFieldDefinition fieldDefinition, T value)
        {
            var dbValueObject = DataObjectValueConverter.WrapValue(value, fieldDefinition);

            dataObject.SetField(fieldDefinition.FieldName, dbValueObject);
        }

        public bool IsDirty(IFieldHandlerField field)
        {
            return IsDirty(field.DataObject, field.Name);
        }

        internal bool IsDirty(IDataObject dataObject, FieldName fieldName)
        {
            // Only SavingDataObject tracks dirty fields; any other data object reports not dirty.
            return dataObject is SavingDataObject && (dataObject as SavingDataObject).DirtyFieldNames.Contains(fieldName);
        }
    }
}
