/*
 * Converts values returned by scripts into the .NET types callers request. Unlike ConvertParameter
 * in ScriptObjectBase, it never reports a failed conversion as an error: failed conversions give
 * the target type's default value. Script wrappers are unwrapped first. Each target type is then
 * checked in a fixed order: string, GUID, DateTime, bool, enum, array and finally any
 * IConvertible. ConvertResult applies the same conversion to an immediate value or to the result
 * of a returned task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Turns values that come out of a script (numbers as double, strings, bools, DateValue,
    /// BigNumberValue, arrays, undefined, a task for a promise) into the .NET type a caller asks for.
    /// null and undefined give the type's default value, as does a value that cannot be converted.
    /// </summary>
    public static class ScriptValueConverter
    {
        public static object ConvertValue(object value, Type targetType)
        {
            // The special cases below are checked against this type, so int? converts like int.
            // GetDefaultValue still gets the declared type, so a failed int? gives null rather
            // than 0.
            var underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;

            value = Unwrap(value);
            if (value == null)
                return GetDefaultValue(targetType);

            // An object target gets the unwrapped value. A DateValue therefore arrives as DateTime
            // and a big number as decimal.
            if (targetType == typeof(object) || targetType.IsInstanceOfType(value))
                return value;

            try
            {
                // String comes before the general IConvertible step so that bools, dates and
                // numbers get the script-style text from ConvertToString.
                if (underlyingType == typeof(string))
                    return ConvertToString(value);

                if (underlyingType == typeof(GUID))
                    return value is string guidString && GUID.TryParse(guidString, out GUID guid) ? guid : null;

                if (underlyingType == typeof(DateTime))
                    return ConvertToDateTime(value);

                if (underlyingType == typeof(bool))
                    return ConvertToBoolean(value);

                if (underlyingType.IsEnum)
                {
                    return value is string enumName
                        ? Enum.Parse(underlyingType, enumName, true)
                        : Enum.ToObject(underlyingType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }

                if (underlyingType.IsArray && value is IEnumerable values)
                {
                    var elementType = underlyingType.GetElementType();
                    // Each element is converted on its own. An element that cannot be converted
                    // becomes the element type's default instead of failing the whole array.
                    var items = values.Cast<object>().Select(item => ConvertValue(item, elementType)).ToArray();
                    var array = Array.CreateInstance(elementType, items.Length);
                    // Copying into a typed array unboxes the elements, so an int[] target really
                    // receives ints.
                    Array.Copy(items, array, items.Length);
                    return array;
                }

                if (value is IConvertible)
                {
                    // Scripts hand numbers over as double; integral targets take the rounded value.
                    if (value is double number && IsIntegral(underlyingType))
                        value = Math.Round(number);
                    return Convert.ChangeType(value, underlyingType, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                // Conversion errors are swallowed here. Other exception types still propagate.
                return GetDefaultValue(targetType);
            }

            return GetDefaultValue(targetType);
        }

        /// <summary>
        /// A promise (a task) gives a pending result that completes with the converted value.
        /// </summary>
        public static ScriptResult<TValueType> ConvertResult<TValueType>(object objectValue)
        {
            if (objectValue is Task<object> task)
            {
                // The continuation converts the task's result. GetResult rethrows a fault with its
                // original exception, so the returned task fails the same way.
                // ExecuteSynchronously runs the conversion on the thread that completes the task.
                return new ScriptResult<TValueType>(task.ContinueWith(
                    completedTask => (TValueType) ConvertValue(completedTask.GetAwaiter().GetResult(), typeof(TValueType)),
                    TaskContinuationOptions.ExecuteSynchronously));
            }

            try
            {
                // Any exception from converting or casting becomes a failed result instead of
                // escaping to the caller.
                return new ScriptResult<TValueType>((TValueType) ConvertValue(objectValue, typeof(TValueType)));
            }
            catch (Exception exception)
            {
                return new ScriptResult<TValueType>(exception);
            }
        }

        private static object Unwrap(object value)
        {
            if (value == null || ReferenceEquals(value, ScriptValues.Undefined))
                return null;
            if (value is ScriptValues.DateValue dateValue)
                return dateValue.Valid ? (object) dateValue.Value : null;
            if (value is ScriptValues.BigNumberValue bigNumberValue)
                return bigNumberValue.Value;
            return value;
        }

        private static object GetDefaultValue(Type targetType)
        {
            // A non-nullable value type gets its zero value, such as 0 for int or false for bool.
            // Reference and Nullable types get null.
            return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null
                ? Activator.CreateInstance(targetType)
                : null;
        }

        private static bool IsIntegral(Type type)
        {
            // Only these four types are rounded here first. Other integral targets are left to
            // Convert.ChangeType.
            return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte);
        }

        private static string ConvertToString(object value)
        {
            switch (value)
            {
                case bool boolean:
                    // Lower case matches script text. bool.ToString would give "True".
                    return boolean ? "true" : "false";
                case DateTime dateTime:
                    // The "o" format keeps the full precision and the kind or offset, so the text
                    // parses back to the same value.
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    // Invariant culture makes 1.5 print as "1.5" on every locale.
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static DateTime ConvertToDateTime(object value)
        {
            switch (value)
            {
                case double milliseconds:
                    // A script number taken as a date counts milliseconds since 1970-01-01 UTC.
                    return DateTimeOffset.FromUnixTimeMilliseconds((long) milliseconds).LocalDateTime;
                case string text:
                    // RoundtripKind keeps a trailing Z or offset, so the parsed DateTime has the
                    // matching Kind.
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
        }

        private static bool ConvertToBoolean(object value)
        {
            switch (value)
            {
                case string text:
                    // "true" and "false" parse without regard to case. Any other non-empty text
                    // counts as true, as in scripts, so "no" gives true and "" gives false.
                    return bool.TryParse(text, out var parsed) ? parsed : text.Length > 0;
                case double number:
                    // Both 0 and NaN give false, as they do in scripts.
                    return number != 0 && !double.IsNaN(number);
                default:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
