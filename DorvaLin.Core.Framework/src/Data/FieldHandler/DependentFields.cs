/*
 * Holds a name-keyed set of fields that a handler can query by name. Fields are registered with
 * AddField and then looked up through the private GetField, which returns null for unknown names.
 * Every accessor turns that null into a neutral result instead of throwing.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A simpler Dependent Fields implementation that uses the <see cref="VirtualField"/> to support working with
    /// virtual fields and support other methods in a single implementation class.
    /// </summary>
    public class DependentFields : IDependentFields
    {
        private readonly IDictionary<string, ICoreField> _fieldMap = new Dictionary<string, ICoreField>();

        public void AddField(ICoreField coreField)
        {
            // The indexer overwrites, so adding a field whose name is already present replaces the
            // earlier one rather than throwing.
            _fieldMap[coreField.FieldName] = coreField;
        }

        public bool ContainsField(FieldName fieldName)
        {
            return _fieldMap.ContainsKey(fieldName);
        }

        public T GetValue<T>(FieldName fieldName)
        {
            var coreField = GetField(fieldName);

            if (coreField != null)
            {
                return coreField.GetValue<T>();
            }

            // An unknown name yields default(T), for example 0 for int or null for string.
            return default;
        }

        public void SetValue<T>(FieldName fieldName, T value)
        {
            GetField(fieldName)?.SetValue(value);
        }

        public IFieldDefinition GetDefinition(FieldName fieldName)
        {
            return GetField(fieldName)?.Definition;
        }

        public string GetDisplayValue(FieldName fieldName)
        {
            // A missing field, or a field whose display value is null, gives an empty string.
            return GetField(fieldName)?.DisplayValue ?? String.Empty;
        }

        public bool IsLocked(FieldName fieldName)
        {
            return GetField(fieldName)?.Locked ?? false;
        }

        public FieldRight GetRight(FieldName fieldName)
        {
            return GetField(fieldName)?.Right ?? FieldRight.NoRight;
        }

        private ICoreField GetField(FieldName fieldName)
        {
            if (_fieldMap.TryGetValue(fieldName, out var field))
            {
                return field;
            }

            return null;
        }
    }
}
