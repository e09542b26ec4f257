/*
 * Produces display strings for field values through the value formatter service, always without
 * suffix. The raw value overload first coerces the value to the CLR type matching the field type.
 * When that conversion fails, the error is logged and the raw value is formatted instead.
 */
using System;
using VelreRa.Logging;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal class WebAppFieldValueFormatter : IWebAppFieldValueFormatter
    {
        private readonly IValueFormatterService _valueFormatterService;

        public WebAppFieldValueFormatter(IValueFormatterService valueFormatterService)
        {
            _valueFormatterService = valueFormatterService;
        }

        /// <summary>
        /// No field definition is passed, so the service relies on the core field alone.
        /// </summary>
        public string Format(ICoreField coreField, ICoreDataObject coreDataObject = null)
        {
            return _valueFormatterService.Format(
                field: coreField,
                coreDataObject: coreDataObject,
                fieldDefinition: null,
                options: ValueFormatOptions.NoSuffix);
        }

        public string Format(object value, IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject = null)
        {
            // A failed conversion such as Convert.ToInt32 on the string "abc" throws
            // FormatException. It is caught here, so the original value still reaches the service.
            try
            {
                value = ConvertValue(value, fieldDefinition);
            }
            catch (Exception exception)
            {
                Logger.Error($"Failed to convert raw value.", exception);
            }

            return _valueFormatterService.Format(
                value: value,
                fieldDefinition: fieldDefinition,
                coreDataObject: coreDataObject,
                objectType: null,
                options: ValueFormatOptions.NoSuffix);
        }

        /// <summary>
        /// Null passes through as null; values already of the target type are returned unchanged,
        /// and others go through System.Convert.
        /// </summary>
        private object ConvertValue(object rawValue, IFieldDefinition fieldDefinition)
        {
            if (rawValue == null)
            {
                return null;
            }

            switch (fieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    return rawValue is bool ? rawValue : Convert.ToBoolean(rawValue);

                case FieldType.DateTime:
                    // Only long and decimal are converted, as Int64 milliseconds with Local kind;
                    // Convert.ToInt64 rounds a decimal to the nearest even integer, so 1.5m
                    // becomes 2. DateTime values and strings pass through unchanged.
                    return rawValue is long || rawValue is decimal
                        ? DateTimeUtils.UnixTimeMillisecondsToDateTime(Convert.ToInt64(rawValue), DateTimeKind.Local)
                        : rawValue;

                case FieldType.Decimal:
                case FieldType.Currency:
                    return rawValue is decimal ? rawValue : Convert.ToDecimal(rawValue);

                case FieldType.Int:
                case FieldType.Suggestions:
                    // Convert.ToInt32 rounds to even, so 2.5 becomes 2; a long above
                    // Int32.MaxValue throws OverflowException, which the caller logs before
                    // formatting the raw value.
                    return rawValue is int ? rawValue : Convert.ToInt32(rawValue);

                case FieldType.Long:
                    return rawValue is long ? rawValue : Convert.ToInt64(rawValue);

                case FieldType.Text:
                case FieldType.String:
                    return rawValue is string ? rawValue : Convert.ToString(rawValue);
                    
                default:
                    // Field types without a case are formatted with the raw value.
                    return rawValue;
            }
        }

        private static readonly ILogger Logger = LogManager.Get<WebAppFieldValueFormatter>();
    }
}
