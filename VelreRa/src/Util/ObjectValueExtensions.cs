/*
 * Reads a boxed value as a requested type, either by a plain cast or, when asked, by
 * Convert.ChangeType with the invariant culture. The public generic methods all go through one
 * private TryGetObjectValue, whose tryConvert flag decides whether a failed cast may fall back to
 * conversion. The non-generic ConvertObjectValue works from a runtime Type and yields that type's
 * default on null or failure.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace VelreRa.Util
{
    public static class ObjectValueExtensions
    {
        public static bool TryGetObjectValue<T>(this object objectWithValue, out T value)
        {
            // Without conversion, a boxed int read as long fails, returning false with value 0,
            // because unboxing needs the exact type.
            return TryGetObjectValue(objectWithValue, tryConvert: false, value: out value);
        }

        public static T GetObjectValue<T>(this object objectWithValue)
        {
            return GetObjectValue<T>(objectWithValue, tryConvert: false);
        }

        /// <summary>
        /// Converts when a cast fails: the string "42" read as int gives 42, where
        /// GetObjectValue&lt;int&gt; would give 0.
        /// </summary>
        public static T ConvertObjectValue<T>(this object objectWithValue)
        {
            return GetObjectValue<T>(objectWithValue, tryConvert: true);
        }

        private static T GetObjectValue<T>(this object objectWithValue, bool tryConvert)
        {
            if (!TryGetObjectValue(objectWithValue, tryConvert, out T result))
            {
                result = default(T);
            }

            return result;
        }

        private static bool TryGetObjectValue<T>(this object objectWithValue, bool tryConvert, out T value)
        {
            // A null source counts as success with the default value, for example null for int?
            // and 0 for int.
            if (objectWithValue == null)
            {
                value = default(T);
                return true;
            }

            var requestedType = typeof(T);
            try
            {
                var underlyingNullableType = Nullable.GetUnderlyingType(typeof(T));
                // Nullable targets always go through ChangeType on the underlying type, even when
                // tryConvert is false, so "7" read as int? gives 7.
                if (underlyingNullableType != null)
                {
                    requestedType = underlyingNullableType;
                    value = (T)ConvertValue(objectWithValue, underlyingNullableType);
                }
                else
                {
                    value = (T)objectWithValue;
                }

                return true;
            }
            catch (Exception)
            {
                value = default(T);

                if (!tryConvert)
                    return false;

                try
                {
                    value = (T)ConvertValue(objectWithValue, requestedType);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static object ConvertObjectValue(this object objectWithValue, Type requestedType)
        {
            object CreateDefaultValue()
            {
                // For Nullable types Activator.CreateInstance returns null, so int? yields null
                // while int yields 0.
                return requestedType.GetTypeInfo().IsValueType ? Activator.CreateInstance(requestedType) : null;
            }

            if (objectWithValue == null)
            {
                // null value -> default value
                return CreateDefaultValue();
            }

            var targetType = requestedType;
            try
            {
                var underlyingNullableType = Nullable.GetUnderlyingType(requestedType);
                if (underlyingNullableType != null)
                {
                    targetType = underlyingNullableType;
                }

                // The invariant culture fixes the decimal point, so "3.5" becomes 3.5 for double
                // whatever the current culture is.
                return ConvertValue(objectWithValue, targetType);
            }
            catch (Exception)
            {
                // conversion failed -> default value
                return CreateDefaultValue();
            }
        }

        private static object ConvertValue(object objectWithValue, Type targetType)
        {
            return Convert.ChangeType(objectWithValue, targetType, CultureInfo.InvariantCulture);
        }
    }
}
