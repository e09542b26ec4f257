/*
 * Reflection bridge between scripts and native objects. The first time a concrete type is used,
 * its attributed properties and methods are collected once into a static cache. Later property
 * reads and method calls go through those cached members. Script arguments are converted to
 * parameter types, and missing, optional and params arguments are filled in. Exceptions thrown by
 * the target are rethrown unwrapped. Iteration is offered only to objects that also implement the
 * iterable interfaces.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Base of the native objects handed to scripts. The members marked with
    /// ScriptObjectProperty and ScriptObjectMethod are what scripts see; a class marked with
    /// ScriptObjectWithUndefinedProperties also answers other names through
    /// GetUndefinedPropertyValue.
    /// </summary>
    public abstract class ScriptObjectBase
    {
        /// <summary>
        /// Shared by all instances and threads. Reflection runs once per type. Under a race
        /// GetOrAdd may build TypeMembers twice, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TypeMembers> MembersByType = new ConcurrentDictionary<Type, TypeMembers>();

        /// <summary>
        /// Keyed by the runtime type, so each subclass gets its own member lists.
        /// </summary>
        private TypeMembers Members => MembersByType.GetOrAdd(GetType(), type => new TypeMembers(type));

        public bool IsIterable => this is IIterableScriptObject;

        public bool IsAsyncIterable => this is IAsyncIterableScriptObject;

        /// <summary>
        /// True when the class or one of its bases carries
        /// ScriptObjectWithUndefinedPropertiesAttribute, since the lookup passes inherit true.
        /// </summary>
        public bool HasUndefinedProperties => Members.UndefinedProperties != null;

        public bool HasCachedUndefinedProperties => Members.UndefinedProperties?.CacheUndefinedProperties ?? false;

        public IEnumerable<ScriptObjectProperty> GetProperties()
        {
            return Members.Properties;
        }

        public IEnumerable<ScriptObjectMethod> GetMethods()
        {
            return Members.Methods;
        }

        public object GetPropertyValue(ScriptObjectProperty property)
        {
            try
            {
                return property.PropertyInfo.GetValue(this);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                // Rethrowing the inner exception with its original stack lets the script side see
                // the getter's own exception instead of the reflection wrapper.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Converts the script's arguments to the method's parameter types: missing optional
        /// arguments take their defaults and a params array takes all remaining arguments.
        /// </summary>
        public object InvokeMethod(ScriptObjectMethod method, object[] parameters)
        {
            var methodInfo = method.MethodInfo;
            var parameterInfos = methodInfo.GetParameters();
            var arguments = new object[parameterInfos.Length];
            parameters = parameters ?? new object[0];

            // Only the last parameter can be a params array. fixedCount counts the parameters that
            // are filled one by one.
            var hasParamArray = parameterInfos.Length > 0 && parameterInfos[parameterInfos.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            var fixedCount = hasParamArray ? parameterInfos.Length - 1 : parameterInfos.Length;

            // Without a params array, extra arguments are rejected before anything is converted.
            if (!hasParamArray && parameters.Length > parameterInfos.Length)
            {
                throw new ScriptMismatchedParameterCountException(parameterInfos.Length, parameters.Length);
            }

            for (var i = 0; i < fixedCount; i++)
            {
                var parameterInfo = parameterInfos[i];
                // An explicit undefined counts as a missing argument, so it falls through to the
                // optional default just like an absent one.
                if (i < parameters.Length && parameters[i] != ScriptValues.Undefined)
                {
                    arguments[i] = ConvertParameter(parameters[i], parameterInfo.ParameterType);
                }
                else if (parameterInfo.IsOptional)
                {
                    // An optional parameter with no recorded default gets null.
                    arguments[i] = parameterInfo.HasDefaultValue ? parameterInfo.DefaultValue : null;
                }
                else
                {
                    // The reported count is the number of required parameters. A params parameter
                    // is not optional and is subtracted, so it is not counted as required.
                    throw new ScriptMismatchedParameterCountException(parameterInfos.Count(p => !p.IsOptional) - (hasParamArray ? 1 : 0), parameters.Length);
                }
            }

            if (hasParamArray)
            {
                var elementType = parameterInfos[fixedCount].ParameterType.GetElementType();
                // Example: for (int a, int b = 5, params string[] rest) with arguments [1,
                // undefined, "x", "y"], a becomes 1, b becomes 5 and rest becomes ["x", "y"]. With
                // only [1], restCount is max(0, 1 − 2) = 0, and rest is an empty string array
                // rather than null.
                var restCount = Math.Max(0, parameters.Length - fixedCount);
                var rest = Array.CreateInstance(elementType, restCount);
                for (var i = 0; i < restCount; i++)
                {
                    rest.SetValue(ConvertParameter(parameters[fixedCount + i], elementType), i);
                }

                arguments[fixedCount] = rest;
            }

            try
            {
                return methodInfo.Invoke(this, arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                // Same unwrapping as for property reads. Exceptions thrown inside the method reach
                // the caller as their own type.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        public virtual IEnumerable<string> GetUndefinedPropertyNames()
        {
            return Enumerable.Empty<string>();
        }

        public virtual object GetUndefinedPropertyValue(string propertyName)
        {
            return ScriptValues.Undefined;
        }

        public ScriptIterator GetIterator()
        {
            // The cast throws unless the object implements IIterableScriptObject. Check IsIterable
            // first.
            return new ScriptIterator(((IIterableScriptObject) this).GetEnumerable().GetEnumerator());
        }

        public AsyncScriptIterator GetAsyncIterator()
        {
            // Likewise requires IAsyncIterableScriptObject. Check IsAsyncIterable first.
            return new AsyncScriptIterator(((IAsyncIterableScriptObject) this).GetEnumerable().GetEnumerator());
        }

        private static object ConvertParameter(object value, Type targetType)
        {
            if (value == ScriptValues.Undefined)
            {
                value = null;
            }

            var underlyingType = Nullable.GetUnderlyingType(targetType);

            if (value == null)
            {
                // A reference or Nullable target accepts null. A non-nullable value type throws
                // instead of getting a default.
                if (!targetType.IsValueType || underlyingType != null)
                {
                    return null;
                }

                throw new ScriptInvalidParameterException(targetType.Name, "null");
            }

            // A value that already fits is passed through unchanged. This also covers a Nullable
            // target, since a boxed int is an instance of int?.
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            // For int? the conversions below target int.
            var effectiveType = underlyingType ?? targetType;

            if (value is ScriptValues.DateValue dateValue && effectiveType == typeof(DateTime))
            {
                return dateValue.Value;
            }

            if (value is ScriptValues.BigNumberValue bigNumberValue)
            {
                // Big numbers are unwrapped to decimal so the IConvertible conversion below can
                // handle them.
                value = bigNumberValue.Value;
            }

            try
            {
                if (effectiveType.IsEnum && value is IConvertible)
                {
                    // Enum names match without regard to case. Numbers go through Int64, so a
                    // script double 2 picks the member with value 2.
                    return value is string name
                        ? Enum.Parse(effectiveType, name, true)
                        : Enum.ToObject(effectiveType, Convert.ToInt64(value));
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(effectiveType))
                {
                    // Invariant culture keeps the result the same on every device locale.
                    return Convert.ChangeType(value, effectiveType, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                // Every conversion failure is reported as the same exception, naming the target
                // type and the value's type.
                throw new ScriptInvalidParameterException(targetType.Name, value.GetType().Name);
            }

            // Reached by values that are not IConvertible or whose target is not IConvertible.
            throw new ScriptInvalidParameterException(targetType.Name, value.GetType().Name);
        }

        private class TypeMembers
        {
            public TypeMembers(Type type)
            {
                // Indexed properties are skipped. When several properties share a script name, the
                // first one reflection returns is kept.
                Properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<ScriptObjectPropertyAttribute>(true) })
                    .Where(p => p.Attribute != null && p.Property.GetIndexParameters().Length == 0)
                    .GroupBy(p => p.Attribute.MemberName)
                    .Select(g => new ScriptObjectProperty(g.First().Property, g.First().Attribute))
                    .ToList();

                Methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Select(m => new { Method = m, Attribute = m.GetCustomAttribute<ScriptObjectMethodAttribute>(true) })
                    .Where(m => m.Attribute != null)
                    .GroupBy(m => m.Attribute.MemberName)
                    .Select(g => new ScriptObjectMethod(g.First().Method, g.First().Attribute))
                    .ToList();

                // Null when the type has no such attribute. HasUndefinedProperties depends on that
                // null.
                UndefinedProperties = type.GetCustomAttribute<ScriptObjectWithUndefinedPropertiesAttribute>(true);
            }

            public IReadOnlyList<ScriptObjectProperty> Properties { get; }

            public IReadOnlyList<ScriptObjectMethod> Methods { get; }

            public ScriptObjectWithUndefinedPropertiesAttribute UndefinedProperties { get; }
        }
    }
}
