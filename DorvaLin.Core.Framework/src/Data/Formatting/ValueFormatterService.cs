/*
 * Turns field values into display text for four kinds of input: a field on a data object, a
 * selection-list possible value, a journal entry, or a raw object with its definition. Each public
 * Format first settles the definition, then routes arrays, durations and suggestion fields before
 * a switch on FieldType hands the value to a private formatter. Numbers go through
 * INumberFormatter, dates and durations through their own formatters, and user ids through the
 * permission owner repository. Number, string and user results then pass through ApplySuffix,
 * which adds a percent sign or a resolved unit but never to empty text. Field types without a case
 * give an empty string.
 */
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Formatting.Number;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    internal class ValueFormatterService : IValueFormatterService
    {
        private readonly IDateFormatter _dateFormatter;
        private readonly IDurationFieldFormatter _durationFormatter;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly INumberFormatter _numberFormatter;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
        private readonly IFieldUnitResolver _fieldUnitResolver;

        public ValueFormatterService(IDateFormatter dateFormatter, IDurationFieldFormatter durationFormatter, IDeviceInfoProvider deviceInfoProvider, INumberFormatter numberFormatter, ICorePermissionOwnerRepository corePermissionOwnerRepository, IFieldUnitResolver fieldUnitResolver)
        {
            _dateFormatter = dateFormatter;
            _durationFormatter = durationFormatter;
            _deviceInfoProvider = deviceInfoProvider;
            _numberFormatter = numberFormatter;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _fieldUnitResolver = fieldUnitResolver;
        }

        /// <summary>
        /// Falls back to the field's own definition; if that is also missing, the raw value is
        /// shown as a string.
        /// </summary>
        public string Format(ICoreField field, ICoreDataObject coreDataObject = null, IFieldDefinition fieldDefinition = null, ValueFormatOptions options = ValueFormatOptions.Default)
        {
            if (fieldDefinition == null)
            {
                fieldDefinition = field.Definition;
            }

            if (fieldDefinition == null)
            {
                return FormatFallbackField(field);
            }

            // Arrays are handled before durations and suggestions, so each element is formatted
            // with the same definition and the results are joined with commas.
            if (fieldDefinition.IsArray)
            {
                return FormatArray(field, fieldDefinition, coreDataObject);
            }

            // Duration and person-day fields are routed before the type switch, so their value is
            // read as a double whatever FieldType says.
            if (fieldDefinition.IsDurationField() || fieldDefinition.IsDayPersonDay())
            {
                return FormatDuration(field.GetValue<double?>(), fieldDefinition, options);
            }

            // A field with suggestions is shown through its candidate possible values, not through
            // its raw type.
            if (field.HasSuggestions)
            {
                return FormatSuggestedValue(field.GetValue<ISuggestedValue>(), fieldDefinition);
            }

            switch (fieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    return FormatBoolean(field.GetValue<bool?>());

                case FieldType.DateTime:
                    return FormatDateTime(field.GetValue<DateTime?>(), fieldDefinition, options);

                case FieldType.Decimal:
                case FieldType.Double:
                case FieldType.Currency:
                    // Double fields are read as decimal too, so they get the same scale, currency
                    // and file-size handling.
                    return FormatDecimal(field.GetValue<decimal?>(), fieldDefinition, options, coreDataObject);

                case FieldType.Int:
                    return FormatInteger(field.GetValue<int?>(), fieldDefinition, options, coreDataObject);

                case FieldType.Long:
                    return FormatLong(field.GetValue<long?>(), fieldDefinition, options);

                case FieldType.String:
                case FieldType.Text:
                    return FormatString(field.GetValue<string>(), fieldDefinition, options);

                case FieldType.UserId:
                    return FormatUser(field.GetValue<int?>(), fieldDefinition, options);
            }

            // Field types without a case, such as Link, have no text here.
            return string.Empty;
        }

        public string Format(IPossibleValue possibleValue, IFieldDefinition fieldDefinition, ValueFormatOptions options = ValueFormatOptions.Default)
        {
            // A non-string field whose display value is already text shows that text unchanged,
            // with no number formatting and no unit suffix.
            if (fieldDefinition.FieldType != FieldType.String && fieldDefinition.FieldType != FieldType.Text && possibleValue.DisplayValueOfType<string>())
            {
                return possibleValue.GetDisplayValue<string>();
            }
            // No data object or type is passed on, so file-size detection never matches here and
            // units are resolved without the currency option. Boolean and DateTime values fall
            // through to an empty string unless the check above returned text.
            switch (fieldDefinition.FieldType)
            {
                case FieldType.Decimal:
                case FieldType.Double:
                case FieldType.Currency:
                    return FormatDecimal(possibleValue.GetDisplayValue<decimal?>(), fieldDefinition, options);

                case FieldType.Int:
                    return FormatInteger(possibleValue.GetDisplayValue<int?>(), fieldDefinition, options);

                case FieldType.Long:
                    return FormatLong(possibleValue.GetDisplayValue<long?>(), fieldDefinition, options);

                case FieldType.String:
                case FieldType.Text:
                    return FormatString(possibleValue.GetDisplayValue<string>(), fieldDefinition, options);

                case FieldType.UserId:
                    // User ids are looked up by the stored database value rather than the display
                    // value.
                    return FormatUser(possibleValue.GetDatabaseValue<int?>(), fieldDefinition, options);
            }

            return string.Empty;
        }

        public string Format(JournalFieldValue journalFieldValue, IFieldDefinition fieldDefinition, ObjectType objectType = null, ValueFormatOptions options = ValueFormatOptions.Default)
        {
            // A missing entry or a null payload gives empty text.
            if (journalFieldValue?.Value == null)
            {
                return string.Empty;
            }

            // Without a definition there is no target type, so the raw payload is converted with
            // the format culture.
            if (fieldDefinition is null)
            {
                return FormatAsString();
            }

            // Any exception during conversion or formatting falls back to plain string conversion
            // of the payload.
            try
            {
                // Each arm pairs a field type with the journal types it can be read from. Int and
                // UserId also accept Long entries and read them as int?. Any other pairing keeps
                // the payload only if it is already a string, flagged as not converted.
                object convertedValue;
                bool convertSuccessful;
                (convertedValue, convertSuccessful) = fieldDefinition.FieldType switch
                {
                    FieldType.Boolean when journalFieldValue.Type == JournalFieldType.Boolean => Unwrap<bool?>(),
                    FieldType.DateTime when journalFieldValue.Type == JournalFieldType.Date || journalFieldValue.Type == JournalFieldType.Datetime || journalFieldValue.Type == JournalFieldType.Time => Unwrap<DateTime?>(),
                    FieldType.Link when journalFieldValue.Type == JournalFieldType.Guid => Unwrap<GUID>(),
                    FieldType.Decimal or FieldType.Double or FieldType.Currency when journalFieldValue.Type == JournalFieldType.Currency || journalFieldValue.Type == JournalFieldType.Decimal || journalFieldValue.Type == JournalFieldType.Double => Unwrap<decimal?>(),
                    FieldType.Int or FieldType.UserId when journalFieldValue.Type == JournalFieldType.Integer || journalFieldValue.Type == JournalFieldType.Long => Unwrap<int?>(),
                    FieldType.Long when journalFieldValue.Type == JournalFieldType.Integer || journalFieldValue.Type == JournalFieldType.Long => Unwrap<long?>(),
                    FieldType.Text or FieldType.Text when journalFieldValue.Type == JournalFieldType.String => Unwrap<string>(),
                    _ => ValueTuple.Create<object, bool>(journalFieldValue.Value as string, false),
                };

                if (convertedValue != null)
                {
                    // The converted value re-enters the object overload, so journal values follow
                    // the same type switch, unit suffix and file-size rules as live values.
                    return Format(convertedValue, fieldDefinition, objectType: objectType, options: options);
                }
                else if (convertSuccessful)
                {
                    // Conversion ran but gave null, so the raw payload is shown as text instead.
                    return FormatAsString();
                }
                return string.Empty; // journalFieldValue.Value is not null, but was unable to convert and format a value string
            }
            catch
            {
                return FormatAsString();
            }

            (object, bool) Unwrap<T>()
            {
                // Converts the payload by the definition and reports that a conversion ran, even
                // when its result is null.
                return (DataObjectValueConverter.UnwrapValue<T>(journalFieldValue.Value, fieldDefinition), true);
            }

            string FormatAsString()
            {
                try
                {
                    // Uses the device culture, so numbers and dates in the raw payload read like
                    // the other formatted values.
                    return Convert.ToString(journalFieldValue.Value, _deviceInfoProvider.FormatCulture);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string Format(object value, IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject = null, ObjectType objectType = null, ValueFormatOptions options = ValueFormatOptions.Default)
        {
            // Unlike the field overload, there is no string fallback: a missing definition gives
            // empty text.
            if (value == null || fieldDefinition == null)
            {
                return string.Empty;
            }

            try
            {
                if (fieldDefinition.IsDurationField() || fieldDefinition.IsDayPersonDay())
                {
                    return FormatDuration(Convert.ToDouble(value), fieldDefinition, options);
                }
            }
            catch { }

            switch (fieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    // The 'as' casts give null when the boxed type differs, e.g. a boxed double in
                    // a Decimal field. The number, string and user formatters then return empty
                    // text.
                    return FormatBoolean(value as bool?);

                case FieldType.DateTime:
                    return FormatDateTime(value as DateTime?, fieldDefinition, options);

                case FieldType.Decimal:
                case FieldType.Double:
                case FieldType.Currency:
                    return FormatDecimal(value as decimal?, fieldDefinition, options, coreDataObject, objectType);

                case FieldType.Int:
                    return FormatInteger(value as int?, fieldDefinition, options, coreDataObject, objectType);

                case FieldType.Long:
                    return FormatLong(value as long?, fieldDefinition, options);

                case FieldType.String:
                case FieldType.Text:
                    return FormatString(value as string, fieldDefinition, options);

                case FieldType.UserId:
                    return FormatUser(value as int?, fieldDefinition, options);

            }

            return string.Empty;
        }
        
        private string FormatArray(ICoreField coreField, IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject)
        {
            // Elements go through the object overload with the parent definition. An element of
            // the wrong boxed type becomes an empty entry that stays in the list, e.g. "a, , c".
            IEnumerable<string> formattedValues = coreField.GetValue<IArrayValue<object>>().Select(objectValue => Format(objectValue, fieldDefinition, coreDataObject));
            return string.Join(", ", formattedValues);
        }

        private string FormatBoolean(bool? value)
        {
            // Localized resource strings are used for true and false, and null shows nothing.
            return value.HasValue ? value.Value ? Base.Resource.Strings.Strings.FieldValueBooleanTrue : Base.Resource.Strings.Strings.FieldValueBooleanFalse : string.Empty;
        }

        private string FormatDateTime(DateTime? value, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            DateTimeFormatOption dateTimeFormatOption = fieldDefinition.DateTimeFormatOption;
            // Short format and relative dates are the defaults; the two flags switch to the long
            // format or to absolute dates.
            DateTimeFormatLength formatLength = options.HasFlag(ValueFormatOptions.UseLongDateFormat) ? DateTimeFormatLength.Long : DateTimeFormatLength.Short;
            bool useRelativeDateRepresentation = !options.HasFlag(ValueFormatOptions.DoNotUseRelativeDates);

            return _dateFormatter.FormatDateTime(value, dateTimeFormatOption, formatLength, useRelativeDateRepresentation);
        }

        private string FormatDuration(double? value, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            return _durationFormatter.Format(value, fieldDefinition, options.HasFlag(ValueFormatOptions.DayOnlyDurationsAndPersonDays));
        }

        private string FormatDecimal(decimal? value, IFieldDefinition fieldDefinition, ValueFormatOptions options, ICoreDataObject coreDataObject = null, ObjectType objectType = null)
        {
            // File-size fields take precedence over number formatting. Convert.ToInt64 rounds the
            // decimal to the nearest even whole byte, e.g. 1536.5 becomes 1536, and throws outside
            // the long range.
            if (NeedsFormattingAsFileSize(fieldDefinition, options, coreDataObject, objectType))
            {
                return FormatFileSize(value == null ? (long?)null : Convert.ToInt64(value.Value), fieldDefinition);
            }

            // Currency layout is chosen by either the field type or the custom field type.
            bool formatAsCurrency = fieldDefinition.FieldType == FieldType.Currency || fieldDefinition.CustomFieldType == CustomFieldType.Currency;
            // The field's Scale becomes the decimal count, so a null scale, or one of 255 or more,
            // gives the open pattern in NumberFormatter.
            var decimalFormatOptions = new DecimalFormatOptions(fieldDefinition.Scale, options.HasFlag(ValueFormatOptions.TrimNonSignificantDecimalDigits), formatAsCurrency);

            string formattedString = _numberFormatter.Format(value, decimalFormatOptions);
            // Only the decimal path passes the data object on, so only decimals can get a currency
            // unit from the resolver.
            return ApplySuffix(fieldDefinition, formattedString, options, coreDataObject);
        }

        private string FormatInteger(int? value, IFieldDefinition fieldDefinition, ValueFormatOptions options, ICoreDataObject coreDataObject = null, ObjectType objectType = null)
        {
            if (NeedsFormattingAsFileSize(fieldDefinition, options, coreDataObject, objectType))
            {
                return FormatFileSize(value, fieldDefinition);
            }

            var integerFormatOptions = new IntegerFormatOptions(options.HasFlag(ValueFormatOptions.UseThousandSeparators));

            string formattedString = _numberFormatter.Format(value, integerFormatOptions);
            // No data object is passed, so the unit is resolved from the definition alone.
            return ApplySuffix(fieldDefinition, formattedString, options);
        }

        private bool NeedsFormattingAsFileSize(IFieldDefinition fieldDefinition, ValueFormatOptions options, ICoreDataObject coreDataObject, ObjectType objectType)
        {
            // File-size formatting is enabled only by the HumanReadableFileSizes option, not by a
            // unit suffix resolved for the field.
            if (!options.HasFlag(ValueFormatOptions.HumanReadableFileSizes))
                return false;

            // A live data object's type name wins over the objectType argument. With neither, no
            // field qualifies.
            var objectTypeName = coreDataObject?.ObjectTypeName ?? objectType?.Name;

            // Only the document size field and the e-mail size field qualify, and only on their
            // own object types.
            if (objectTypeName == ObjectTypeNames.Document && fieldDefinition.FieldName == FieldNames.Document.DocumentSize)
            {
                return true;
            }

            if (objectTypeName == ObjectTypeNames.EMail && fieldDefinition.FieldName == FieldNames.EMail.Size)
            {
                return true;
            }

            return false;
        }

        private string FormatFileSize(long? bytes, IFieldDefinition fieldDefinition)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            string formattedString = FileUtils.FormatFileSize(bytes.Value, _deviceInfoProvider.FormatCulture);
            // The caller's options are replaced by Default, so a NoSuffix or FormatAsPercent flag
            // from the caller has no effect on file sizes.
            return ApplySuffix(fieldDefinition, formattedString, ValueFormatOptions.Default);
        }

        private string FormatLong(long? value, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            var integerFormatOptions = new IntegerFormatOptions(options.HasFlag(ValueFormatOptions.UseThousandSeparators));

            string formattedString = _numberFormatter.Format(value, integerFormatOptions);
            return ApplySuffix(fieldDefinition, formattedString, options);
        }

        private string FormatString(string value, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            // A string field with any possible values is read as a comma-separated list of keys.
            // It is shown without a unit suffix.
            bool mightContainSuggestionKeys = fieldDefinition.PossibleValues?.Any() ?? false;
            if (mightContainSuggestionKeys)
            {
                return FormatSuggestionField(value, fieldDefinition);
            }

            string formattedString = value ?? string.Empty;
            return ApplySuffix(fieldDefinition, formattedString, options);
        }

        private string FormatSuggestionField(string suggestionFieldValue, IFieldDefinition fieldDefinition)
        {
            if (String.IsNullOrEmpty(suggestionFieldValue))
            {
                return String.Empty;
            }

            // Empty pieces between adjacent commas are dropped, e.g. "a,,b" gives two keys. Pieces
            // of only spaces stay and are trimmed to empty keys.
            string[] suggestionKeys = suggestionFieldValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> formattedSuggestionKeys = suggestionKeys.Select(suggestionKey => FormatSuggestionKey(suggestionKey.Trim(), fieldDefinition));
            return String.Join(", ", formattedSuggestionKeys);
        }

        private string FormatSuggestionKey(string suggestionKey, IFieldDefinition fieldDefinition)
        {
            // A key with no matching possible value is shown as stored, so values missing from the
            // list still appear.
            IPossibleValue matchingPossibleValue = fieldDefinition.PossibleValues.FindByDatabaseValue(suggestionKey);

            if (matchingPossibleValue == null)
            {
                return suggestionKey;
            }

            return matchingPossibleValue.GetDisplayValue<string>();
        }

        private string FormatSuggestedValue(ISuggestedValue suggestedValue, IFieldDefinition fieldDefinition)
        {
            if (suggestedValue == null)
            {
                return string.Empty;
            }

            // Each candidate goes through the possible-value overload with default options, and
            // the results are joined with commas.
            IEnumerable<string> formattedCandidates = suggestedValue.Values.Select(possibleValue => Format(possibleValue, fieldDefinition));

            return string.Join(", ", formattedCandidates);
        }

        private string FormatUser(int? userId, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            // A null id or an id with no matching user shows nothing, so no suffix is added
            // either.
            if (!userId.HasValue || !_corePermissionOwnerRepository.GetAll(CorePermissionOwnerType.User).TryGetById(userId.Value, out ICorePermissionOwner user))
            {
                return string.Empty;
            }

            string formattedString = user.DisplayName ?? string.Empty;
            return ApplySuffix(fieldDefinition, formattedString, options);
        }

        private string FormatFallbackField(ICoreField field)
        {
            try
            {
                // Reached only when no definition exists; if reading the value as a string throws,
                // the result is empty text.
                return field.GetValue<string>() ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string ApplySuffix(IFieldDefinition fieldDefinition, string formattedValue, ValueFormatOptions options, ICoreDataObject coreDataObject = null)
        {
            // Empty text stays empty, so a bare unit is never shown on its own.
            if (string.IsNullOrEmpty(formattedValue))
            {
                return formattedValue;
            }

            return formattedValue + CreateUnitSuffix(coreDataObject, fieldDefinition, options);
        }

        private string CreateUnitSuffix(ICoreDataObject coreDataObject, IFieldDefinition fieldDefinition, ValueFormatOptions options)
        {
            // NoSuffix outranks FormatAsPercent, which in turn outranks the resolved unit.
            if (options.HasFlag(ValueFormatOptions.NoSuffix))
            {
                return string.Empty;
            }

            if (options.HasFlag(ValueFormatOptions.FormatAsPercent))
            {
                // The percent sign follows the culture and falls back to '%' when the culture has
                // none, e.g. "12.5" becomes "12.5 %".
                string percentSymbol = _deviceInfoProvider.FormatCulture.NumberFormat.PercentSymbol;
                if (string.IsNullOrEmpty(percentSymbol))
                {
                    percentSymbol = "%";
                }
                
                return CreateSuffix(percentSymbol);
            }

            // Without a data object, the unit comes from the definition alone. With one, the
            // resolver is also asked to include currency.
            if (coreDataObject == null)
            {
                return CreateSuffix(_fieldUnitResolver.Resolve(fieldDefinition));
            }

            return CreateSuffix(_fieldUnitResolver.Resolve(fieldDefinition, coreDataObject, FieldUnitResolveOptions.IncludeCurrency));
        }

        private string CreateSuffix(string suffix)
        {
            // A separating space is added only when there is a unit.
            if (string.IsNullOrEmpty(suffix))
                return "";

            return " " + suffix;
        }
    }
}
