/*
 * Wraps one field of a core data object as a web-app field. It builds a dictionary of UI state for
 * the interop layer (value, formatted value, rights, validation and possible values) and writes
 * JSON values coming back from the client into the field. A nested accessor decides where reads
 * and writes go: the core accessor uses the field's own simple, suggested or array value, and the
 * backend accessor uses the field's IBackendValue and its backend definition. Static factories
 * choose the accessor and return null for unsupported fields. The constructor subscribes to the
 * core field's events, and Unload must be called to detach them. Validation issues are computed
 * asynchronously, cached, and guarded so that only one validation runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.WebApp.Interop;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

using Formatting_IFieldUnitResolver = DorvaLin.Core.Framework.Data.Formatting.IFieldUnitResolver;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal partial class WebAppField : IWebAppField, IWebAppInteropObjectFromProperty
    {
        #region Fields

        /// <summary>
        /// Serializes the check-then-start sequence in UpdateValidationIssues so that two callers
        /// cannot both see a completed task and start overlapping validations.
        /// </summary>
        private readonly object _updateValidationIssuesLock = new object();
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        private readonly Formatting_IFieldUnitResolver _fieldUnitResolver;

        private readonly ICoreDataObject _coreDataObject;
        private readonly ICoreField _coreField;
        private readonly IWebAppFieldAccessor _accessor;

        /// <summary>
        /// Null means no validation result has arrived yet, and GetValidationIssues starts one in
        /// that case. It is written inside the lock when validation completes synchronously and
        /// from the continuation otherwise.
        /// </summary>
        private ValidationIssue[] _cachedValidationIssues;
        /// <summary>
        /// Created lazily on the first CreateField call and then reused, so every interop snapshot
        /// of this field hands out the same converter instance.
        /// </summary>
        private WebAppFieldValueConverter _converter;
        /// <summary>
        /// Starts as an already completed task so that the first UpdateValidationIssues call passes
        /// the "still running" check and actually validates.
        /// </summary>
        private Task<ValidationIssue[]> _updateValidationIssuesTask = Task.FromResult(Array.Empty<ValidationIssue>());

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Private; instances come only through Create, which has already confirmed that the
        /// accessor supports the field.
        /// </summary>
        private WebAppField(IWebAppFieldValueFormatter webAppFieldValueFormatter, Formatting_IFieldUnitResolver fieldUnitResolver,
            ICoreDataObject coreDataObject, ICoreField coreField, IWebAppFieldAccessor accessor)
        {
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _fieldUnitResolver = fieldUnitResolver;
            _coreDataObject = coreDataObject;
            _coreField = coreField;
            _accessor = accessor;

            // From here on the core field holds references to this wrapper's handlers until Unload
            // removes them.
            RegisterChanges();
        }

        #endregion Constructors

        #region Static Methods

        private static IWebAppField Create(IWebAppFieldValueFormatter webAppFieldValueFormatter,
            Formatting_IFieldUnitResolver fieldUnitResolver, ICoreDataObject coreDataObject, FieldName fieldName,
            IWebAppFieldAccessor accessor)
        {
            // A missing data object or an empty field name yields null rather than an exception,
            // so callers of both factories must handle a null result.
            if (coreDataObject == null || string.IsNullOrEmpty((string)fieldName))
                return null;

            var coreField = coreDataObject[fieldName];
            // The accessor decides support. The core accessor needs any right above NoRight, and
            // the backend accessor needs a backend value whose backend definition has a right
            // above NoRight.
            if (!accessor.IsSupportedField(coreField))
                return null;

            return new WebAppField(webAppFieldValueFormatter, fieldUnitResolver, coreDataObject, coreField, accessor);
        }

        /// <summary>
        /// Uses the core accessor, so values are read and written through the core field itself:
        /// simple, suggested or array.
        /// </summary>
        internal static IWebAppField CreateCoreField(IWebAppFieldValueFormatter webAppFieldValueFormatter,
            Formatting_IFieldUnitResolver fieldUnitResolver, ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return Create(webAppFieldValueFormatter, fieldUnitResolver, coreDataObject, fieldName,
                WebAppCoreFieldAccessor.Instance);
        }

        /// <summary>
        /// Uses the backend accessor, so non-array values go through the field's IBackendValue and
        /// are interpreted with its backend field definition.
        /// </summary>
        internal static IWebAppField CreateBackendField(IWebAppFieldValueFormatter webAppFieldValueFormatter,
            Formatting_IFieldUnitResolver fieldUnitResolver, ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return Create(webAppFieldValueFormatter, fieldUnitResolver, coreDataObject, fieldName,
                WebAppBackendFieldAccessor.Instance);
        }

        public FieldName FieldName => _coreField.FieldName;

        /// <summary>
        /// Recomputed on every read, including currency and foreign-field units; CreateField adds
        /// it to the snapshot only when it is non-empty.
        /// </summary>
        public string Unit => _fieldUnitResolver.Resolve(_coreField.Definition, _coreDataObject,
            FieldUnitResolveOptions.IncludeCurrency | FieldUnitResolveOptions.IncludeForeignFields);

        #endregion Static Methods

        #region IWebAppField Members

        /// <summary>
        /// Raised on every core value change and whenever refreshed validation issues are stored,
        /// except for the silent first fetch in GetValidationIssues.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Detaches from the core field's events, after which value and validation-state changes no
        /// longer raise Changed through these handlers.
        /// </summary>
        public void Unload()
        {
            UnregisterChanges();
        }

        #endregion IWebAppField Members

        #region Other Methods

        private void RegisterChanges()
        {
            _coreField.ValueChanged += OnFieldValueChanged;
            _coreField.ValidationStateChanged += OnFieldValidationStateChanged;
        }

        private void UnregisterChanges()
        {
            _coreField.ValueChanged -= OnFieldValueChanged;
            _coreField.ValidationStateChanged -= OnFieldValidationStateChanged;
        }

        private void NotifyChange()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Value changes only notify. Revalidation is driven separately by the
        /// ValidationStateChanged event.
        /// </summary>
        private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            NotifyChange();
        }

        private void OnFieldValidationStateChanged(object sender, EventArgs eventArgs)
        {
            // Passes true because a validation that completes synchronously attaches no
            // continuation; without this flag the UI would never hear about the new issues.
            UpdateValidationIssues(notifySynchronousCompletion: true);
        }

        private JToken GetFieldValue()
        {
            return _accessor.GetValue(_coreField);
        }

        private void SetFieldValue(JToken jFieldToken)
        {
            _accessor.SetValue(_coreField, jFieldToken);
        }

        private IEnumerable<JToken> GetPossibleValues()
        {
            return _accessor.GetPossibleValues(_coreField);
        }

        /// <summary>
        /// Returns the cached issues. If validation has not finished yet, it returns an empty array
        /// for now; the continuation later fills the cache and raises Changed so the UI can fetch
        /// again.
        /// </summary>
        private ValidationIssue[] GetValidationIssues()
        {
            if (_cachedValidationIssues == null)
            {
                // If there's no validation state yet, update it now but don't notify, since this
                // is just a UI state snapshot request ("get" is called right after this).
                UpdateValidationIssues();
            }
            return _cachedValidationIssues ?? Array.Empty<ValidationIssue>();
        }

        /// <summary>
        /// If a previous validation is still running, this returns without starting another, so the
        /// pending run's result is the one that lands. For example, two quick validation-state
        /// changes while the first run is pending produce only one validation. Otherwise a new run
        /// starts, and its result is stored either immediately or from a continuation.
        /// </summary>
        private void UpdateValidationIssues(bool notifySynchronousCompletion = false)
        {
            lock (_updateValidationIssuesLock)
            {
                if (!_updateValidationIssuesTask.IsCompleted)
                {
                    // Exit early if task is still active
                    return;
                }

                _updateValidationIssuesTask = ValidateAsync();

                // An async method whose awaited work finishes without suspending returns an
                // already completed task, so its result can be cached at once.
                if (_updateValidationIssuesTask.Status == TaskStatus.RanToCompletion)
                {
                    _cachedValidationIssues = _updateValidationIssuesTask.Result;
                    if (notifySynchronousCompletion)
                    {
                        NotifyChange();
                    }
                }
                else
                {
                    // Runs only when the task ran to completion. It writes the cache outside the
                    // lock and always raises Changed, whatever the caller's notify flag was.
                    _updateValidationIssuesTask.ContinueWith(task =>
                    {
                        _cachedValidationIssues = task.Result;
                        NotifyChange();
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
                }
            }
        }

        /// <summary>
        /// Any exception thrown by the core validation becomes an empty issue list, so the field is
        /// then reported as "valid" instead of the failure propagating to the UI.
        /// </summary>
        private async Task<ValidationIssue[]> ValidateAsync()
        {
            try
            {
                return (await _coreField.ValidateAsync(CoreDataValidationType.All)).ToArray();
            }
            catch
            {
                return Array.Empty<ValidationIssue>();
            }
        }

        #endregion Other Methods

        #region IWebAppInteropObjectFromProperty Members

        /// <summary>
        /// Builds a fresh dictionary on every read, reflecting the current value, rights and cached
        /// validation state.
        /// </summary>
        public object InteropObject => CreateField();

        /// <summary>
        /// Returns the accessor's raw JSON value, with no formatting or metadata.
        /// </summary>
        public JToken SerializeValue()
        {
            return GetFieldValue();
        }

        #endregion IWebAppInteropObjectFromProperty Members

        /// <summary>
        /// Sorts the issues with ValidationIssuePriorityComparer and keeps the first one. With no
        /// issues, the message is null and the state is "valid". A level other than Warning or
        /// Error also maps to "valid" but still passes its message through.
        /// </summary>
        private IDictionary<string, object> CreateField()
        {
            // Set default validation issue state
            var jValidationIssue = GetValidationIssues().OrderBy(validationIssue => validationIssue,
                ValidationIssuePriorityComparer.Default).FirstOrDefault();
            var validationMessage = jValidationIssue?.Message;
            var validationState = jValidationIssue?.Level switch
            {
                ValidationIssueLevel.Warning => "warning",
                ValidationIssueLevel.Error => "error",
                _ => "valid"
            };

            // Create value converter
            if (_converter == null)
            {
                // Built once from the field definition and data object present at first use; later
                // snapshots reuse it.
                _converter = new WebAppFieldValueConverter(_webAppFieldValueFormatter,
                    _coreField.Definition, _coreDataObject);
            }

            // These keys form the object the web app receives. "readable" needs at least Read
            // right, while "updateable" needs Full right and an editable input state, so a
            // read-only input state hides editing even with Full right.
            var webAppField = new Dictionary<string, object>
            {
                { "custom", _coreField.Definition?.Custom == true },
                { "fieldName", (string)FieldName },
                { "hidden", _coreField.Definition?.Hidden ?? false },
                { "label", _coreField.Caption },
                { "mandatory", _coreField.Definition?.Mandatory ?? false },
                { "objectTypeName", (string)_coreDataObject.ObjectTypeName },
                { "readable", _coreField.Right >= FieldRight.Read },
                { "recommended", _coreField.Definition?.Recommended ?? false },
                { "updateable", _coreField.Right >= FieldRight.Full && _coreField.InputState == FieldInputState.Editable },
                { "validationMessage", validationMessage },
                { "validationState", validationState },
                { "value", GetFieldValue() },
                { "formattedValue", _webAppFieldValueFormatter.Format(_coreField, _coreDataObject) },
                { "converter", _converter },
                { "possibleValues", new JArray(GetPossibleValues()) }
            };

            // Added only for a non-empty type name, so the client sees the key absent rather than
            // null or empty.
            var fieldType = _coreField.Definition?.FieldTypeName;
            if (!string.IsNullOrEmpty(fieldType))
            {
                webAppField["fieldType"] = _coreField.Definition.FieldTypeName;
            }

            // Reads the Unit property once, so unit resolution runs a single time per snapshot.
            var unit = Unit;
            if (!string.IsNullOrEmpty(unit))
            {
                webAppField["unit"] = unit;
            }

            return webAppField;
        }

        /// <summary>
        /// Only the "value" property of a JSON object is used. For any other token, or an object
        /// without that property, null is passed on to the accessor.
        /// </summary>
        public void UpdateFromJson(JToken newStateJson)
        {
            var jFieldToken = (newStateJson as JObject)?["value"];
            SetFieldValue(jFieldToken);
        }

        #region Helper Methods

        /// <summary>
        /// Treats JSON null, an empty string value and an empty array as "no value". Both clearing
        /// suggested values and reading multiple values rely on this test.
        /// </summary>
        private static bool IsEmptyJToken(JToken jToken)
        {
            return jToken.Type == JTokenType.Null
                || (jToken is JValue jValue && Equals(jValue.Value, string.Empty))
                || (jToken is JArray jArray && !jArray.Any());
        }

        /// <summary>
        /// Public entry point that applies the same boxing rules the accessors use.
        /// </summary>
        public static JValue SerializeFieldValue(object fieldValue, IFieldDefinition fieldDefinition)
        {
            var jFieldValue = BoxFieldValue(fieldValue, fieldDefinition);
            return jFieldValue;
        }

        /// <summary>
        /// Decimals become invariant-culture strings to keep precision and trailing zeros, so
        /// 1234.50m becomes "1234.50". A DateTime is unwrapped per the field definition and sent as
        /// Unix epoch milliseconds. Any other value is wrapped in a JValue as is.
        /// </summary>
        private static JValue BoxFieldValue(object fieldValue, IFieldDefinition fieldDefinition)
        {
            if (fieldValue is decimal)
            {
                return new JValue(((decimal)fieldValue).ToString(CultureInfo.InvariantCulture));
            }
            if (fieldValue is DateTime)
            {
                return new JValue(DateTimeUtils.DateTimeToUnixTimeMilliseconds(Framework.Data.DataObjectValueConverter.UnwrapValue<DateTime>(
                    fieldValue, fieldDefinition)));
            }

            return new JValue(fieldValue);
        }

        #endregion Helper Methods

        #region Nested Types

        /// <summary>
        /// Strategy that lets the same wrapper read, write and list values either from the core
        /// field or from its backend value.
        /// </summary>
        private interface IWebAppFieldAccessor
        {
            bool IsSupportedField(ICoreField coreField);
            JToken GetValue(ICoreField coreField);
            void SetValue(ICoreField coreField, JToken jValueToken);
            IEnumerable<JToken> GetPossibleValues(ICoreField coreField);
        }

        private class WebAppCoreFieldAccessor : WebAppFieldAccessorBase
        {
            /// <summary>
            /// Stateless, so a single instance is shared by every field that uses it.
            /// </summary>
            internal static IWebAppFieldAccessor Instance { get; } = new WebAppCoreFieldAccessor();

            public override bool IsSupportedField(ICoreField coreField)
            {
                // Skip fields that are not readable nor privately accessible
                return coreField.Right > FieldRight.NoRight;
            }

            /// <summary>
            /// Checked in order: arrays first, then fields with no simple value type (returned as
            /// JSON null), then fields with suggestions, and finally plain simple values.
            /// </summary>
            public override JToken GetValue(ICoreField coreField)
            {
                if (coreField.Definition?.IsArray == true)
                    return GetArrayFieldValue(coreField);
                var fieldValueType = coreField.Definition.GetSimpleValueType();
                if (fieldValueType is null)
                    return JValue.CreateNull();

                if (coreField.HasSuggestions)
                    return GetSuggestedFieldValue(coreField, fieldValueType);
                return GetSimpleFieldValue(coreField, fieldValueType);
            }

            // Suggestions: custom, fixed
            private JToken GetSuggestedFieldValue(ICoreField coreField, Type fieldValueType)
            {
                // A field that reports suggestions but holds no ISuggestedValue falls back to the
                // simple path. A multi-select returns an array of boxed values; a single-select
                // returns the first value, or JSON null when there is none.
                var suggestedValue = coreField.GetValue<ISuggestedValue>();
                if (suggestedValue is null)
                    return GetSimpleFieldValue(coreField, fieldValueType);

                if (suggestedValue.CanSetMultiple)
                {
                    return new JArray(suggestedValue.Values.Select(
                        possibleValue => BoxSuggestedFieldValue(coreField.Definition,
                            possibleValue, fieldValueType)));
                }
                return BoxSuggestedFieldValue(coreField.Definition,
                    suggestedValue.Values.FirstOrDefault(), fieldValueType);
            }

            private JToken GetSimpleFieldValue(ICoreField coreField, Type fieldValueType)
            {
                // Reads the value typed as the definition's simple type, then applies the shared
                // decimal and DateTime boxing.
                var value = CoreField.GetObjectValue(coreField, fieldValueType);
                return BoxFieldValue(value, coreField.Definition);
            }

            /// <summary>
            /// Dispatches the same way as GetValue. For a simple field, it writes only when
            /// TryGetSingleJToken yields a JValue; otherwise the input is ignored.
            /// </summary>
            public override void SetValue(ICoreField coreField, JToken jValueToken)
            {
                if (coreField.Definition?.IsArray == true)
                {
                    SetArrayFieldValue(coreField, jValueToken);
                    return;
                }

                if (coreField.HasSuggestions)
                {
                    SetSuggestedFieldValue(coreField, jValueToken);
                    return;
                }

                if (TryGetSingleJToken(jValueToken, out JValue jFieldValue))
                {
                    SetSimpleFieldValue(coreField, jFieldValue);
                }
            }

            /// <summary>
            /// Maps incoming JSON to possible values of the suggested value and writes them only
            /// when they differ from the current selection. Inputs that cannot be matched leave the
            /// field unchanged.
            /// </summary>
            private void SetSuggestedFieldValue(ICoreField coreField, JToken jFieldToken)
            {
                var suggestedValue = coreField.GetValue<ISuggestedValue>();
                if (suggestedValue == null)
                {
                    // Suggested core fields might get re-instantiated as a simple fields, so consider
                    // this is the normal update procedure.
                    if (TryGetSingleJToken(jFieldToken, out JValue jFieldValue))
                    {
                        SetSimpleFieldValue(coreField, jFieldValue);
                    }
                    return;
                }

                // Clears only when something is selected, so an empty input on an empty field
                // triggers no change.
                if (IsEmptyJToken(jFieldToken))
                {
                    if (suggestedValue.Values.Any())
                    {
                        suggestedValue.Clear();
                    }
                    return;
                }

                IPossibleValue[] possibleValues;
                if (suggestedValue.CanSetMultiple)
                {
                    // Tokens that match no possible value are dropped silently, so [valid,
                    // unknown] sets only the valid entry.
                    if (!TryGetMultipleValues(jFieldToken, out JToken[] jValues))
                        return;

                    possibleValues = FindPossibleValues(suggestedValue, jValues, coreField.Definition).ToArray();
                }
                else
                {
                    // For a single-select, an input that cannot be matched leaves the current
                    // value as it was instead of clearing it.
                    if (!TryGetSingleJToken(jFieldToken, out JToken jValue))
                        return;

                    var possibleValue = FindPossibleValue(suggestedValue, jValue, coreField.Definition);
                    if (possibleValue is null)
                        return;
                    possibleValues = new [] { possibleValue };
                }
                // Skips the write when the same set is already selected, so a change of order
                // alone causes no update.
                if (suggestedValue.Values.EquivalentIgnoreOrder(possibleValues))
                    return;

                suggestedValue.Set(possibleValues);
            }

            /// <summary>
            /// Writes only when the input unboxes and differs from the current value, which avoids
            /// change events for no-op updates. JSON null unboxes to null and clears the field.
            /// </summary>
            private void SetSimpleFieldValue(ICoreField coreField, JValue jFieldValue)
            {
                var valueType = coreField.Definition.GetSimpleValueType();
                if (valueType is null || !TryUnboxFieldValue(jFieldValue, coreField.Definition, out var value))
                    return;
                if (Equals(CoreField.GetObjectValue(coreField, valueType), value))
                    return;

                CoreField.SetObjectValue(coreField, valueType, value);
            }

            /// <summary>
            /// Fields without suggestions offer no choices. Suggested fields list every possible
            /// value, boxed the same way as the current value.
            /// </summary>
            public override IEnumerable<JToken> GetPossibleValues(ICoreField coreField)
            {
                if (!coreField.HasSuggestions)
                {
                    return Enumerable.Empty<JToken>();
                }

                var possibleValues = coreField.GetValue<ISuggestedValue>()?.PossibleValues;
                return (possibleValues ?? Enumerable.Empty<IPossibleValue>()).Select(possibleValue =>
                    BoxSuggestedFieldValue(coreField.Definition, possibleValue,
                        coreField.Definition.GetSimpleValueType()));
            }

            /// <summary>
            /// Converts the display value to the field's value type and boxes it. Selection value
            /// list fields become {"label": value, "id": DisplayId}, so the client can send the id
            /// back and FindPossibleValue can match it.
            /// </summary>
            private JToken BoxSuggestedFieldValue(IFieldDefinition fieldDefinition,
                IPossibleValue possibleValue, Type fieldValueType)
            {
                if (possibleValue is null)
                    return JValue.CreateNull();

                var valueJToken = BoxFieldValue(possibleValue.GetDisplayValue<object>().ConvertObjectValue(fieldValueType),
                    fieldDefinition);

                if (fieldDefinition.IsSelectionValueListField())
                {
                    return new JObject
                    {
                        { "label", valueJToken },
                        { "id", new JValue(possibleValue.DisplayId) }
                    };
                }
                return valueJToken;
            }

            private IEnumerable<IPossibleValue> FindPossibleValues(ISuggestedValue suggestedValue,
                IEnumerable<JToken> possibleJTokens, IFieldDefinition fieldDefinition)
            {
                return possibleJTokens.Select(possibleJToken => FindPossibleValue(suggestedValue,
                    possibleJToken, fieldDefinition)).Where(possibleValue => possibleValue != null);
            }

            /// <summary>
            /// For selection value lists, the match is by the "id" property only. For other fields,
            /// the raw JSON value is tried first, then the unboxed value; for example, the string
            /// "5.0" on a decimal field is unboxed to 5.0m and tried again. If there is still no
            /// match and custom values are allowed, a custom possible value is created.
            /// </summary>
            private IPossibleValue FindPossibleValue(ISuggestedValue suggestedValue, JToken possibleJToken,
                IFieldDefinition fieldDefinition)
            {
                if (fieldDefinition.IsSelectionValueListField())
                {
                    if (!(possibleJToken is JObject jValueObject) || !jValueObject.ContainsKey("id"))
                        return null;
                    return suggestedValue.PossibleValues.FindByDisplayId(jValueObject["id"]?.Value<string>());
                }
                else
                {
                    if (!(possibleJToken is JValue jValue))
                        return null;
                    var possibleValue = suggestedValue.PossibleValues.FindByDisplayValue(jValue.Value);
                    if (possibleValue is null && TryUnboxFieldValue(jValue, fieldDefinition, out var unboxedValue))
                    {
                        possibleValue = suggestedValue.PossibleValues.FindByDisplayValue(unboxedValue);
                        if (possibleValue is null && suggestedValue.CanSetCustomPossibleValue)
                        {
                            possibleValue = PossibleValue.CreateCustom(unboxedValue);
                        }
                    }
                    return possibleValue;
                }
            }
        }

        /// <summary>
        /// Reads and writes the backend value through its own backend field definition rather than
        /// the core field's definition.
        /// </summary>
        private class WebAppBackendFieldAccessor : WebAppFieldAccessorBase
        {
            internal static IWebAppFieldAccessor Instance { get; } = new WebAppBackendFieldAccessor();

            public override bool IsSupportedField(ICoreField coreField)
            {
                var backendValue = coreField.GetValue<IBackendValue>();
                // No backend value means core field doesn't have one
                if (backendValue == null)
                    return false;

                // Ensure this field is at least readable
                return backendValue.BackendFieldDefinition.Right > FieldRight.NoRight;
            }

            public override JToken GetValue(ICoreField coreField)
            {
                if (coreField.Definition?.IsArray == true)
                    return GetArrayFieldValue(coreField);
                return GetBackendFieldValue(coreField);
            }

            /// <summary>
            /// Arrays are handled as in the core accessor. Selection value lists accept an {id,
            /// label} object mapped to its database value, and other fields unbox a single JValue.
            /// The backend is written only when the new value differs.
            /// </summary>
            public override void SetValue(ICoreField coreField, JToken jValueToken)
            {
                if (coreField.Definition?.IsArray == true)
                {
                    SetArrayFieldValue(coreField, jValueToken);
                    return;
                }

                var backendValue = coreField.GetValue<IBackendValue>();
                if (backendValue == null)
                    return;

                object stateValue;
                // If a selection value list field receives something other than a single object,
                // control falls through to the plain JValue branch and unboxes with the same
                // backend definition.
                if (backendValue.BackendFieldDefinition.IsSelectionValueListField()
                    && TryGetSingleJToken(jValueToken, out JObject jValueObject))
                {
                    // An object that matches neither id nor label yields null, which is then
                    // written like any other value that differs from the current one.
                    stateValue = UnboxSelectionValue(jValueObject, backendValue.BackendFieldDefinition);
                }
                else if (!TryGetSingleJToken(jValueToken, out JValue jFieldValue)
                    || !TryUnboxFieldValue(jFieldValue, backendValue.BackendFieldDefinition, out stateValue))
                {
                    return;
                }

                if (!Equals(backendValue.Get(), stateValue))
                {
                    backendValue.Set(stateValue);
                }
            }

            /// <summary>
            /// No backend value reads as JSON null. Selection value lists are shown as {label, id}
            /// objects, and other fields as boxed raw values.
            /// </summary>
            private JToken GetBackendFieldValue(ICoreField coreField)
            {
                var backendValue = coreField.GetValue<IBackendValue>();
                if (backendValue == null)
                    return JValue.CreateNull();

                if (backendValue.BackendFieldDefinition.IsSelectionValueListField())
                    return BoxSelectionValueList(backendValue.Get(), backendValue.BackendFieldDefinition);
                else
                    return BoxFieldValue(backendValue.Get(), backendValue.BackendFieldDefinition);
            }

            /// <summary>
            /// An empty database value returns null. A value missing from the possible values is
            /// sent as its boxed raw form, and a matched value as its {label, id} object.
            /// </summary>
            private JToken BoxSelectionValueList(object databaseValue, IFieldDefinition backendFieldDefinition)
            {
                if (databaseValue == null || (databaseValue is string stringValue && string.IsNullOrEmpty(stringValue)))
                    return null;

                var dbPossibleValue = backendFieldDefinition.PossibleValues?.FindByDatabaseValue(databaseValue);
                if (dbPossibleValue == null)
                    return BoxFieldValue(databaseValue, backendFieldDefinition);

                return BoxSelectionValueListPossibleValue(dbPossibleValue);
            }

            /// <summary>
            /// Looks up by display id first and falls back to the display label only when the id is
            /// missing or unmatched. It returns the entry's database value, or null when nothing
            /// matches.
            /// </summary>
            private object UnboxSelectionValue(JObject jValueObject, IFieldDefinition backendFieldDefinition)
            {
                if (jValueObject == null || backendFieldDefinition.PossibleValues == null)
                    return null;

                IPossibleValue databasePossibleValue = null;

                var displayId = jValueObject["id"]?.Value<string>();
                if (!string.IsNullOrEmpty(displayId))
                {
                    databasePossibleValue = backendFieldDefinition.PossibleValues.FindByDisplayId(displayId);
                }

                if (databasePossibleValue == null)
                {
                    var displayValue = jValueObject["label"]?.Value<string>();
                    databasePossibleValue = backendFieldDefinition.PossibleValues.FindByDisplayValue(displayValue);
                }

                return databasePossibleValue?.GetDatabaseValue<object>();
            }

            public override IEnumerable<JToken> GetPossibleValues(ICoreField coreField)
            {
                var backendValue = coreField.GetValue<IBackendValue>();
                if (backendValue == null)
                {
                    return Enumerable.Empty<JToken>();
                }

                var backendFieldDefinition = backendValue.BackendFieldDefinition;
                IEnumerable<IPossibleValue> possibleValues;

                // The list is chosen by the current string value of the type field on the same
                // data object. A null SuggestedTypes or a null list for that key yields no
                // choices.
                if (backendFieldDefinition.TypeFieldDefinition != null)
                {
                    // The backend field has several possible values lists, depending on the value of a type field.
                    // The selected total value list must match the value of this type field.

                    // Get domain entity type using type field databaseValue.
                    // Then get the correct possibleValues for the selection value list (by type).
                    var typeValue = coreField.CoreDataObject[backendFieldDefinition.TypeFieldDefinition.FieldName]
                        .GetValue<string>();

                    possibleValues = backendFieldDefinition.TypeFieldDefinition.SuggestedTypes?[typeValue] ??
                        Enumerable.Empty<IPossibleValue>();
                }
                else
                {
                    // We're safe if this field either has no possible values or only one possible values list
                    possibleValues = backendFieldDefinition.PossibleValues ?? Enumerable.Empty<IPossibleValue>();
                }

                if (backendFieldDefinition.IsSelectionValueListField())
                {
                    return possibleValues.Select(BoxSelectionValueListPossibleValue);
                }
                // Non-selection fields list boxed database values, unlike the core accessor, which
                // lists display values.
                return possibleValues.Select(possibleValue => possibleValue.GetDatabaseValue<object>())
                    .Select(value => BoxFieldValue(value, backendValue.BackendFieldDefinition));
            }

            /// <summary>
            /// Produces the same {label, id} shape that UnboxSelectionValue reads back.
            /// </summary>
            private JToken BoxSelectionValueListPossibleValue(IPossibleValue possibleValue)
            {
                var displayValue = possibleValue.GetDisplayValue<string>();

                return new JObject
                {
                    { "label", displayValue },
                    { "id", possibleValue.DisplayId }
                };
            }
        }

        private abstract partial class WebAppFieldAccessorBase : IWebAppFieldAccessor
        {
            #region IWebAppFieldAccessor Members

            public abstract bool IsSupportedField(ICoreField coreField);

            public abstract JToken GetValue(ICoreField coreField);

            public abstract void SetValue(ICoreField coreField, JToken value);

            public abstract IEnumerable<JToken> GetPossibleValues(ICoreField coreField);

            #endregion IWebAppFieldAccessor Members

            /// <summary>
            /// A missing array value reads as an empty array. Items are converted to the element
            /// type and boxed, and null tokens are dropped, so nulls never reach the client.
            /// </summary>
            protected JArray GetArrayFieldValue(ICoreField coreField)
            {
                var valueType = coreField.Definition.GetArrayValueType();
                var arrayValue = coreField.GetValue<IArrayValue<object>>();

                if (arrayValue == null)
                    return new JArray();

                return new JArray(arrayValue
                    .Select(arrayItem => arrayItem.ConvertObjectValue(valueType))
                    .Select(arrayItem => BoxFieldValue(arrayItem, coreField.Definition))
                    .Where(arrayJToken => arrayJToken.Type != JTokenType.Null));
            }

            /// <summary>
            /// Needs both an array value and an element type, otherwise it does nothing. Non-JValue
            /// items in an incoming array are skipped. Order is ignored when comparing, so stored
            /// [1,2] with incoming [2,1] changes nothing, while incoming [] or null clears the
            /// array.
            /// </summary>
            protected void SetArrayFieldValue(ICoreField coreField, JToken jFieldToken)
            {
                var arrayValue = coreField.GetValue<IArrayValue<object>>();
                if (arrayValue is null)
                    return;

                var valueType = coreField.Definition.GetArrayValueType();
                if (valueType is null)
                    return;

                if (!TryGetMultipleValues<JValue>(jFieldToken, out var jValues))
                    return;
                var newValues = jValues.Select(jValue => jValue.Value)
                    .Select(value => value.ConvertObjectValue(valueType)).ToArray();

                if (newValues.EquivalentIgnoreOrder(arrayValue))
                {
                    return;
                }
                // Replaces the contents wholesale instead of diffing, so any real difference
                // rewrites every item.
                arrayValue.Clear();
                if (newValues.Any())
                    arrayValue.AddRange(newValues);
            }

            /// <summary>
            /// JSON null returns true with a null value, which callers treat as "clear the value".
            /// A false return, when the definition has no simple type, makes callers skip the
            /// write.
            /// </summary>
            protected static bool TryUnboxFieldValue(JValue fieldValueJToken, IFieldDefinition fieldDefinition, out object unboxedFieldValue)
            {
                unboxedFieldValue = null;
                if (fieldValueJToken.Type == JTokenType.Null)
                    return true;

                var fieldValueType = fieldDefinition.GetSimpleValueType();
                if (fieldValueType is null)
                    return false;
                if (fieldValueType == typeof(decimal?))
                {
                    // Decimals are serialized into a string value to maintain precision
                    unboxedFieldValue = Convert.ToDecimal(fieldValueJToken.Value, CultureInfo.InvariantCulture);
                    return unboxedFieldValue != null;
                }
                if (fieldValueType == typeof(DateTime?))
                {
                    // The JS WebApp always serializes date time as utc, since we don't know the actual user's display culture
                    var utcDate = DateTimeUtils.UnixTimeMillisecondsToDateTime(Convert.ToInt64(fieldValueJToken.Value), DateTimeKind.Local);
                    unboxedFieldValue = Framework.Data.DataObjectValueConverter.WrapValue(utcDate, fieldDefinition);
                    return true;
                }

                unboxedFieldValue = fieldValueJToken.Value.ConvertObjectValue(fieldValueType);
                return true;
            }

            /// <summary>
            /// Empty input gives an empty array, meaning "clear". An array keeps only its items of
            /// type T. A lone token becomes a one-element array when TryGetSingleJToken accepts it.
            /// Anything else returns false, and callers then leave the value unchanged.
            /// </summary>
            protected static bool TryGetMultipleValues<T>(JToken jToken, out T[] jValues) where T : JToken
            {
                if (IsEmptyJToken(jToken))
                {
                    jValues = Array.Empty<T>();
                    return true;
                }

                if (jToken is JArray jArray)
                {
                    jValues = jArray.OfType<T>().ToArray();
                    return true;
                }

                if (TryGetSingleJToken(jToken, out T jValue))
                {
                    jValues = new[] { jValue };
                    return true;
                }

                jValues = null;
                return false;
            }
        }

        #endregion Nested Types
    }
}
