using System;
using System.Collections.Generic;
using VelreRa.Logging;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// Provides accessors for all types of <see cref="ICoreObject"/> instances, wrapped in an interface
    /// implementation struct. The intent is to provide a flexible and extensible approach for operations
    /// involving values. For example, the same accessor code can accept, as a parameter, a implementation
    /// struct which is able to retrieve raw values (as should be done for non-aggregated, queried values), as
    /// opposed to an aggregated-value struct, which internally keeps raw values (by means of <see cref="ICoreField"/>
    /// instances for each aggregated source property - where each <see cref="ICoreField"/> contains the raw value).
    /// </summary>
    public static class CoreObjectValueAccessors
    {
        /// <summary>
        /// An interface for providing default-value handling for value accessors (the capability is not intended,
        /// at least initially, to be part of the public API). The intent of the handling is to replace
        /// <c>null</c> with some predefined value. A consumer may ask for the
        /// default value for option, and the implementation shall provide one if there is one.
        /// </summary>
        public interface ICoreObjectValueDefaults
        {
            /// <summary>
            /// Gets the default value for a field definition, or return <c>null</c> if not available.
            /// </summary>
            /// <param name="fieldDefinition">The definition which will determine, for the default value
            /// instance provided, the underlying type.</param>
            /// <returns>A default value of the type defined by <paramref name="fieldDefinition"/> or
            /// <c>null</c>.</returns>
            [CanBeNull]
            object GetDefaultValue([CanBeNull] IFieldDefinition fieldDefinition);
        }

        /// <summary>
        /// A struct implementation of value accessors, which properly identify the specific types of <see cref="ICoreObject"/>
        /// instance implementations, and which ensures that all generic T value accessors in the interface are correctly
        /// and efficiently resolved (the underlying logic can effectively re-interpret the T types accordingly).
        /// </summary>
        /// <typeparam name="TCoreObject">The type of <see cref="ICoreObject"/> being wrapped.</typeparam>
        private interface ICoreObjectValueAccessor<in TCoreObject>
        {
            /// <summary>
            /// Gets the name of the wrapped <paramref name="coreObject"/>.
            /// </summary>
            /// <param name="coreObject">The object to get the name of.</param>
            /// <returns>A string which names the object.</returns>
            [CanBeNull]
            string GetName([CanBeNull] TCoreObject coreObject);

            /// <summary>
            /// Gets the definition of the wrapped <paramref name="coreObject"/> if it holds any or return <c>null</c> if the
            /// object does not hold any definition.
            /// </summary>
            /// <param name="coreObject">The object to get the definition of.</param>
            /// <returns>A definition or <c>null</c> if no definition available.</returns>
            [CanBeNull]
            IFieldDefinition GetFieldDefinition([CanBeNull] TCoreObject coreObject);

            /// <summary>
            /// Gets the value of the wrapped <paramref name="coreObject"/>.
            /// </summary>
            /// <typeparam name="T">The type of the object to get the value of.</typeparam>
            /// <param name="coreObject">The object to get the value of.</param>
            /// <returns>The value of the object.</returns>
            T GetValue<T>([CanBeNull] TCoreObject coreObject);

            /// <summary>
            /// Sets the value of the wrapped <paramref name="coreObject"/>.
            /// </summary>
            /// <typeparam name="T">The type of the object to set the value of.</typeparam>
            /// <param name="coreObject">The object to get the value of.</param>
            /// <param name="value">The value to set.</param>
            // ReSharper disable once UnusedParameter.Local
            void SetValue<T>([CanBeNull] TCoreObject coreObject, T value);
        }

        /// <summary>
        /// Accessors are empty structs, so the generic GetValue and SetValue helpers can take them
        /// without allocation; each one only forwards to the wrapped object.
        /// </summary>
        private struct CoreFieldValueAccessor : ICoreObjectValueAccessor<ICoreField>
        {
            public string GetName(ICoreField coreObject) => coreObject.FieldName;

            public IFieldDefinition GetFieldDefinition(ICoreField coreObject) => coreObject.Definition;

            public T GetValue<T>(ICoreField coreObject) => coreObject.GetValue<T>();

            public void SetValue<T>(ICoreField coreObject, T value) => coreObject.SetValue(value);
        }

        /// <summary>
        /// Aggregated results can only be read, so SetValue always throws NotSupportedException;
        /// SetValue in this class only ever passes the field accessor.
        /// </summary>
        private struct CoreAggregatedValueAccessor : ICoreObjectValueAccessor<ICoreAggregatedValue>
        {
            public string GetName(ICoreAggregatedValue coreObject) => coreObject
                .FieldDefinition?.FieldName;

            public IFieldDefinition GetFieldDefinition(ICoreAggregatedValue coreObject) =>
                coreObject.FieldDefinition;

            public T GetValue<T>(ICoreAggregatedValue coreObject) => coreObject.GetValue<T>();

            public void SetValue<T>(ICoreAggregatedValue coreObject, T value) =>
                throw new NotSupportedException();
        }

        /// <summary>
        /// This reads the group key of a grouped result, not its aggregated value, so name,
        /// definition and value all come from the group field definition.
        /// </summary>
        private struct CoreGroupedValueAccessor : ICoreObjectValueAccessor<ICoreGroupedAggregatedValue>
        {
            public string GetName(ICoreGroupedAggregatedValue coreObject) =>
                coreObject.GroupFieldDefinition?.FieldName;

            public IFieldDefinition GetFieldDefinition(ICoreGroupedAggregatedValue coreObject) =>
                coreObject.GroupFieldDefinition;

            public T GetValue<T>(ICoreGroupedAggregatedValue coreObject) => coreObject.GetGroupValue<T>();

            public void SetValue<T>(ICoreGroupedAggregatedValue coreObject, T value) =>
                throw new NotSupportedException();
        }

        /// <summary>
        /// A defaults-provider implementation which is using key-value pairs defining default values (dictionary).
        /// </summary>
        public class CoreObjectValueDefaults : ICoreObjectValueDefaults
        {
            /// <summary>
            /// A <c>null</c> values defaults handler, always returning <c>null</c> for any and all options.
            /// This is the default behaviour when no defaults are explicitly provided.
            /// </summary>
            [NotNull]
            public static ICoreObjectValueDefaults Null { get; } = new CoreObjectValueNullDefaults();

            /// <summary>
            /// A non-<c>null</c> values defaults provider, returning default values implicitly derived from the types
            /// of <see cref="IFieldDefinition"/> instances provided in calls; e.g. for a <see cref="IFieldDefinition"/>
            /// representing a decimal type, the default (non-<c>null</c>) value would be <c>default(decimal)</c>.
            /// </summary>
            [NotNull]
            public static ICoreObjectValueDefaults NonNull { get; } = new CoreObjectValueNonNullDefaults();

            /// <summary>
            /// Created on the first SetDefaultValue call; while it is null, GetDefaultValue returns
            /// null for every field.
            /// </summary>
            private IDictionary<FieldType, object> _defaultValues;

            /// <summary>
            /// Sets a default value for <paramref name="fieldType"/> and an instance of type &lt;T&gt;. Setting a value of
            /// the &lt;T&gt; type for a field type which does not match the type, might result in errors.
            /// </summary>
            /// <typeparam name="T">Type of instance the default value is <c>object</c>-cast from.</typeparam>
            /// <param name="fieldType">The field type to register a default value for.</param>
            /// <param name="defaultValue">The default value to register.</param>
            [NotNull]
            public CoreObjectValueDefaults SetDefaultValue<T>(FieldType fieldType, T defaultValue)
            {
                if (_defaultValues == null) _defaultValues = new Dictionary<FieldType, object>();
                // A second call for the same field type replaces the earlier value. The value is
                // stored without any check that T matches the field type.
                _defaultValues[fieldType] = defaultValue;
                return this;
            }

            /// <summary>
            /// Returns null when nothing is registered, when the definition or its field type is
            /// null, or when the field type has no entry.
            /// </summary>
            [CanBeNull]
            public object GetDefaultValue([CanBeNull] IFieldDefinition fieldDefinition) =>
                _defaultValues != null &&
                (fieldDefinition?.FieldType != null &&
                 _defaultValues.TryGetValue(fieldDefinition.FieldType, out object defaultValue))
                    ? defaultValue
                    : null;
        }

        private class CoreObjectValueNullDefaults : ICoreObjectValueDefaults
        {
            public object GetDefaultValue(IFieldDefinition fieldDefinition) => null;
        }

        private class CoreObjectValueNonNullDefaults : ICoreObjectValueDefaults
        {
            /// <summary>
            /// Unlike the dictionary provider, this dereferences fieldDefinition without a null
            /// check. GetValue only calls it on paths where the field type, and so the definition,
            /// is non-null.
            /// </summary>
            public object GetDefaultValue(IFieldDefinition fieldDefinition) =>
                fieldDefinition.GetDefaultFieldValue(true);
        }

        private static readonly ILogger Logger = LogManager.Get("CoreObjectValueAccessors");

        private static readonly CoreFieldValueAccessor FieldAccessor = default(CoreFieldValueAccessor);
        private static readonly CoreAggregatedValueAccessor AggregatedValueAccessor =
            default(CoreAggregatedValueAccessor);
        private static readonly CoreGroupedValueAccessor AggregationGroupAccessor =
            default(CoreGroupedValueAccessor);

        /// <summary>
        /// Gets the value of the underlying field of a <see cref="ICoreField"/> instance, using default values when
        /// needed (if non-nullable value like the basic types are asked for but the field has no explicit value).
        /// This API is intended as an extension point for custom objects which may wish to leverage the standard
        /// handling of value accessors.
        /// </summary>
        /// <param name="coreField">The core field to get the value of.</param>
        /// <param name="defaults">Defaults to use when getting values. A <c>null</c> value defaults to
        /// <see cref="CoreObjectValueDefaults.Null"/>, which does not produce any defaults (closer to legacy behaviour).</param>
        /// <returns>The value of the core field. Never <c>null</c> for non-nullable basic type fields.</returns>
        public static object GetFieldValue([NotNull] ICoreField coreField, [CanBeNull] ICoreObjectValueDefaults defaults = null) =>
            GetValue(coreField, FieldAccessor, defaults);

        // Never returns null for non-nullable basic type fields
        public static object GetAggregatedValue([NotNull] ICoreAggregatedValue aggregatedValue,
            [CanBeNull] ICoreObjectValueDefaults defaults = null) =>
            GetValue(aggregatedValue, AggregatedValueAccessor, defaults);

        // Never returns null for non-nullable basic type fields
        public static object GetGroupValue([NotNull] ICoreGroupedAggregatedValue groupedValue,
            [CanBeNull] ICoreObjectValueDefaults defaults = null) =>
            GetValue(groupedValue, AggregationGroupAccessor, defaults);

        // Never returns null for non-nullable basic type fields
        private static object GetValue<TCoreObject>([NotNull] TCoreObject coreObject,
            ICoreObjectValueAccessor<TCoreObject> wrapper, [CanBeNull] ICoreObjectValueDefaults defaults = null)
        {
            // A null defaults argument means no substitution, so missing values come back as null.
            var effectiveDefaults = defaults ?? CoreObjectValueDefaults.Null;
            // Read before the try, so a throwing accessor is not logged here. Inside the switch, a
            // null definition matches no case and the result is null.
            var fieldDefinition = wrapper.GetFieldDefinition(coreObject);
            try
            {
                // Each case reads the value as the CLR type stored for that field type and boxes
                // it; the default is asked for only when the stored value is null.
                switch (fieldDefinition?.FieldType)
                {
                    case FieldType.Boolean:
                        return wrapper.GetValue<bool?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Decimal:
                        return wrapper.GetValue<decimal?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.DateTime:
                        return wrapper.GetValue<DateTime?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Double:
                        // Double fields are read as decimal, not double, and SetValue also
                        // converts Double input to decimal, so both sides use the same
                        // representation.
                        return wrapper.GetValue<decimal?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Currency:
                        return wrapper.GetValue<decimal?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Gguid:
                        // GUID is a reference type here, so ?? applies to it without a nullable
                        // wrapper.
                        return wrapper.GetValue<GUID>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Int:
                        return wrapper.GetValue<int?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Long:
                        return wrapper.GetValue<long?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.String:
                        return wrapper.GetValue<string>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Text:
                        return wrapper.GetValue<string>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                        return wrapper.GetValue<string>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);
                    case FieldType.Suggestions:
                        // Picklist values are read as their int code.
                        return wrapper.GetValue<int?>(coreObject) ?? effectiveDefaults.GetDefaultValue(fieldDefinition);

                    // No typed value is read for these, only the default value is provided
                    // These types are never read from the object, so the result is the configured
                    // default, or null under the Null defaults.
                        return effectiveDefaults.GetDefaultValue(fieldDefinition);
                    // Unhandled field types, including a null definition, give null and never
                    // consult the defaults.
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                // Any failure in the typed read or the defaults provider, such as a cast error, is
                // logged and turned into null, so callers cannot tell it from a missing value.
                Logger.Error(
                    $"Failed getting object value for field {wrapper.GetName(coreObject)} of type {fieldDefinition?.FieldType}",
                    e);
                // No default is substituted after a failure, even with the NonNull defaults.
                return null;
            }
        }

        /// <summary>
        /// Sets the value of the underlying field of a <see cref="ICoreField"/> instance. This API is intended as an
        /// extension point for custom objects which may wish to leverage the standard handling of value accessors.
        /// </summary>
        /// <param name="coreField">The core field to set the value of.</param>
        /// <param name="value">The value to set. May be <c>null</c> in cases where the underlying field can hold
        /// <c>null</c> values.</param>
        public static void SetFieldValue([NotNull] ICoreField coreField, [CanBeNull] object value) =>
            SetValue(coreField, FieldAccessor, value);

        /// <summary>
        /// Only SetFieldValue calls this, so the wrapper is always the field accessor and never
        /// throws NotSupportedException here.
        /// </summary>
        private static void SetValue<TCoreObject>([NotNull] TCoreObject coreObject,
            ICoreObjectValueAccessor<TCoreObject> wrapper, [CanBeNull] object value)
        {
            var fieldDefinition = wrapper.GetFieldDefinition(coreObject);
            try
            {
                switch (fieldDefinition?.FieldType)
                {
                    case FieldType.Boolean:
                        // A direct unboxing cast, so the boxed value must be exactly bool or null;
                        // any other type throws and is only logged.
                        wrapper.SetValue(coreObject, (bool?) value); break;
                    case FieldType.Decimal:
                        // Non-decimal numbers, and strings parsed under the current culture, go
                        // through Convert.ToDecimal, so a boxed 3 is stored as 3m. A null or boxed
                        // decimal is unboxed directly.
                        if (value != null && !(value is decimal))
                            wrapper.SetValue(coreObject, (decimal?) Convert.ToDecimal(value));
                        else wrapper.SetValue(coreObject, (decimal?) value);
                        break;
                    case FieldType.DateTime:
                        wrapper.SetValue(coreObject, (DateTime?) value); break;
                    case FieldType.Double:
                        if (value != null && !(value is decimal))
                            wrapper.SetValue(coreObject, (decimal?) Convert.ToDecimal(value));
                        else wrapper.SetValue(coreObject, (decimal?) value);
                        break;
                    case FieldType.Currency:
                        if (value != null && !(value is decimal))
                            wrapper.SetValue(coreObject, (decimal?) Convert.ToDecimal(value));
                        else wrapper.SetValue(coreObject, (decimal?) value);
                        break;
                    case FieldType.Gguid:
                        // A string is parsed into a GUID; any other value must already be a GUID
                        // or null.
                        if (value is string id)
                            wrapper.SetValue(coreObject, new GUID(id));
                        else wrapper.SetValue(coreObject, (GUID) value);
                        break;
                    case FieldType.Int:
                        // Unlike Long, there is no conversion, so a boxed long or short here fails
                        // the int unbox and is only logged.
                        wrapper.SetValue(coreObject, (int?) value); break;
                    case FieldType.Long:
                        // Boxed ints and other numeric types are widened through Convert.ToInt64;
                        // for example, a boxed 5 becomes 5L.
                        if (value != null && !(value is long))
                            wrapper.SetValue(coreObject, (long?) Convert.ToInt64(value));
                        else wrapper.SetValue(coreObject, (long?) value);
                        break;
                    case FieldType.String:
                        wrapper.SetValue(coreObject, (string) value); break;
                        wrapper.SetValue(coreObject, (string) value); break;
                    // Date, Xml and the Unix date types have no case, so writes to them do
                    // nothing.
                    case FieldType.Suggestions:
                        wrapper.SetValue(coreObject, (int?) value); break;

                    // Not supported, ignore
                }
            }
            catch (Exception e)
            {
                // Failed conversions and casts only reach the log, and the field keeps its
                // previous value.
                Logger.Error(
                    $"Failed setting object value for field {wrapper.GetName(coreObject)} of type {fieldDefinition?.FieldType}",
                    e);
            }
        }
    }
}
