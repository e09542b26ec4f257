/*
 * Exposes selected properties and methods of a wrapped object by name, using reflection. A derived
 * class supplies the wrapped object and turns each attribute-marked PropertyInfo or MethodInfo
 * into its own member type. On first use for a runtime type, the class collects these members into
 * name-keyed dictionaries and caches them. Callers look a member up by name, then read it or
 * invoke it. Invocation maps the supplied argument array onto the method signature, including
 * optional and params parameters. Derived classes can override the value and exception conversion
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Interop
{
   public abstract class InteropObject<TPropertyAttribute, TProperty, TMethodAttribute, TMethod>
      where TPropertyAttribute : InteropObjectPropertyAttribute
      where TProperty : InteropObjectProperty
      where TMethodAttribute : InteropObjectMethodAttribute
      where TMethod : InteropObjectMethod
   {
      // define static member so we store the default members only once per derived class call
      private static readonly IDictionary<Type, InteropObjectTypeMembers> MemberCache = new Dictionary<Type, InteropObjectTypeMembers>();

      private class InteropObjectTypeMembers
      {
         public IReadOnlyDictionary<string, TProperty> Properties { get; }
         public IReadOnlyDictionary<string, TMethod> Methods { get; }

         /// <summary>
         /// Names come from the attribute's MemberName, not the CLR member name. If two members
         /// carry the same name, the one enumerated later overwrites the earlier one.
         /// </summary>
         public InteropObjectTypeMembers(IEnumerable<TProperty> properties, IEnumerable<TMethod> methods)
         {
            var publicProperties = new Dictionary<string, TProperty>();
            foreach (var property in properties)
               publicProperties[property.Name] = property;

            Properties = publicProperties;

            var publicMethods = new Dictionary<string, TMethod>();
            foreach (var method in methods)
               publicMethods[method.Name] = method;

            Methods = publicMethods;
         }
      }

      /// <summary>
      /// Read on every lookup and call. Its runtime type selects the cache entry, and it is the
      /// target of every reflected get and invoke.
      /// </summary>
      protected abstract object InteractedObject { get; }

      public IEnumerable<TProperty> GetProperties()
      {
         var members = GetMembers();

         return members.Properties.Values;
      }

      /// <summary>
      /// A null or empty name returns false without touching the cache. Otherwise the lookup is by
      /// exposed name, and an unknown name also returns false with property left at default.
      /// </summary>
      public bool TryGetProperty(string propertyName, out TProperty property)
      {
         property = default;

         if (string.IsNullOrEmpty(propertyName))
            return false;

         return GetMembers().Properties.TryGetValue(propertyName, out property);
      }

      /// <summary>
      /// Reflection wraps exceptions thrown by the getter in TargetInvocationException. This method
      /// unwraps them so ConvertException sees the getter's own exception. Any other failure is
      /// passed to ConvertException as is.
      /// </summary>
      public object GetPropertyValue(TProperty property)
      {
         try
         {
            return property.Info.GetValue(InteractedObject);
         }
         catch (TargetInvocationException targetInvocationException)
         {
            throw ConvertException(targetInvocationException.InnerException ?? targetInvocationException);
         }
         catch (Exception exception)
         {
            throw ConvertException(exception);
         }
      }

      protected abstract TProperty CreateProperty(TPropertyAttribute propertyAttribute, PropertyInfo propertyInfo);

      public IEnumerable<TMethod> GetMethods()
      {
         var members = GetMembers();

         return members.Methods.Values;
      }

      public bool TryGetMethod(string methodName, out TMethod method)
      {
         method = default;

         if (string.IsNullOrEmpty(methodName))
            return false;

         return GetMembers().Methods.TryGetValue(methodName, out method);
      }

      /// <summary>
      /// The raw argument array is first shaped to the method signature, then invoked on
      /// InteractedObject. Errors are unwrapped and converted the same way as in GetPropertyValue.
      /// This includes the InteropArgumentException raised for a count mismatch.
      /// </summary>
      public object InvokeMethod(TMethod method, object[] parameters)
      {
         try
         {
            var invokeParameters = GetInvokeParameters(method.Info, parameters);
            return method.Info.Invoke(InteractedObject, invokeParameters);
         }
         catch (TargetInvocationException targetInvocationException)
         {
            throw ConvertException(targetInvocationException.InnerException ?? targetInvocationException);
         }
         catch (Exception exception)
         {
            throw ConvertException(exception);
         }
      }

      /// <summary>
      /// For a signature (a, b = 5) and input [x], the counts differ but b is optional. The result
      /// is [ConvertValue(x), 5]. With input [x, y, z], AreAllMissingParametersOptional is false
      /// because the input is longer, so the call throws. Methods whose last parameter is params
      /// take a separate path.
      /// </summary>
      private object[] GetInvokeParameters(MethodInfo methodInfo, object[] inputParameters)
      {
         var methodParameterInfos = methodInfo.GetParameters();

         if (SignatureContainsParamArray(methodParameterInfos))
         {
            return CreateParamArrayInvokeParameters(inputParameters, methodParameterInfos);
         }

         if (methodParameterInfos.Length != inputParameters.Length && !AreAllMissingParametersOptional(inputParameters, methodParameterInfos))
         {
            ThrowMismatchedArgumentException(methodParameterInfos.Length, inputParameters.Length);
         }

         var parameters = new object[methodParameterInfos.Length];

         for (var i = 0; i < inputParameters.Length; i++)
         {
            // Each supplied argument goes through ConvertValue with its declared parameter type.
            // It is placed at the same position.
            parameters[i] = ConvertValue(inputParameters[i], methodParameterInfos[i].ParameterType);
         }

         // Only reached for trailing parameters already confirmed optional. Each one is filled
         // with its declared default value.
         for (var i = inputParameters.Length; i < methodParameterInfos.Length; i++)
         {
            parameters[i] = methodParameterInfos[i].DefaultValue;
         }

         return parameters;
      }

      private bool SignatureContainsParamArray(ParameterInfo[] methodParameterInfos)
      {
         // An empty signature is never treated as params. Otherwise only the last parameter is
         // checked for ParamArrayAttribute.
         return methodParameterInfos.Any() && methodParameterInfos.Last().IsDefined(typeof(ParamArrayAttribute), false);
      }

      /// <summary>
      /// For (string a, params int[] rest) and input ["x", 1, 2], the result is [ConvertValue("x"),
      /// int[] {1, 2}]. Input ["x"] gives an empty int[]. Input [] throws because the fixed
      /// parameter is missing. Extra arguments are never an error here.
      /// </summary>
      private object[] CreateParamArrayInvokeParameters(object[] inputParameters,
         ParameterInfo[] methodParameterInfos)
      {
         if (inputParameters.Length < methodParameterInfos.Length - 1)
         {
            ThrowMismatchedArgumentException(methodParameterInfos.Length, inputParameters.Length);
         }

         var parameters = new object[methodParameterInfos.Length];

         for (var i = 0; i < methodParameterInfos.Length - 1; i++)
         {
            parameters[i] = ConvertValue(inputParameters[i], methodParameterInfos[i].ParameterType);
         }

         var paramArrayParameterInfo = methodParameterInfos[methodParameterInfos.Length - 1];
         var paramArrayInputParameters = inputParameters.Skip(methodParameterInfos.Length - 1).ToArray();

         var paramArrayElementType = paramArrayParameterInfo.ParameterType.GetElementType();

         // For a typed element such as int, a new array of that type is built and each element is
         // converted. For an object element type, the sliced object[] is passed directly and its
         // elements are not converted.
         if (paramArrayElementType != null && paramArrayElementType != typeof(object))
         {
            var typedArray = Array.CreateInstance(paramArrayElementType, paramArrayInputParameters.Length);

            for (var i = 0; i < paramArrayInputParameters.Length; i++)
            {
               typedArray.SetValue(ConvertValue(paramArrayInputParameters[i], paramArrayElementType), i);
            }

            parameters[methodParameterInfos.Length - 1] = typedArray;
         }
         else
         {
            parameters[methodParameterInfos.Length - 1] = paramArrayInputParameters;
         }

         return parameters;
      }

      private bool AreAllMissingParametersOptional(object[] inputParameters, ParameterInfo[] methodParameterInfos)
      {
         // True only when the input is shorter than the signature and every parameter past the
         // supplied ones is optional.
         return methodParameterInfos.Length > inputParameters.Length &&
                methodParameterInfos
                   .Skip(inputParameters.Length)
                   .All(parameterInfo => parameterInfo.IsOptional);
      }

      private static void ThrowMismatchedArgumentException(int expectedArgumentCount, int invokedArgumentCount)
      {
         throw new InteropArgumentException("Mismatched argument count during a interop method call: " +
                                            $"Expected ({expectedArgumentCount}), invoked with ({invokedArgumentCount}).");
      }

      protected abstract TMethod CreateMethod(TMethodAttribute methodAttribute, MethodInfo methodInfo);

      /// <summary>
      /// Builds members for a runtime type only when it is not yet cached. ReadProperties and
      /// ReadMethods are lazy iterators, so the derived CreateProperty and CreateMethod run during
      /// the InteropObjectTypeMembers constructor.
      /// </summary>
      private InteropObjectTypeMembers GetMembers()
      {
         var interactedObjectType = InteractedObject.GetType();

         if (!MemberCache.TryGetValue(interactedObjectType, out var interopPropertyMembers))
         {
            interopPropertyMembers = new InteropObjectTypeMembers(ReadProperties(interactedObjectType),
               ReadMethods(interactedObjectType));
            MemberCache[interactedObjectType] = interopPropertyMembers;
         }

         return interopPropertyMembers;
      }

      private IEnumerable<TProperty> ReadProperties(Type interactedObjectType)
      {
         // Only properties carrying a TPropertyAttribute (or a subclass) are exposed. The derived
         // class decides what member object wraps them.
         foreach (var memberInfo in interactedObjectType.GetRuntimeProperties())
         {
            var propertyAttribute = memberInfo.GetCustomAttribute<TPropertyAttribute>();
            if (propertyAttribute != null)
               yield return CreateProperty(propertyAttribute, memberInfo);
         }
      }

      /// <summary>
      /// Virtual so derived classes can change how methods are discovered. The default mirrors
      /// ReadProperties, using TMethodAttribute.
      /// </summary>
      protected virtual IEnumerable<TMethod> ReadMethods(Type interactedObjectType)
      {
         foreach (var memberInfo in interactedObjectType.GetRuntimeMethods())
         {
            var methodAttribute = memberInfo.GetCustomAttribute<TMethodAttribute>();
            if (methodAttribute != null)
               yield return CreateMethod(methodAttribute, memberInfo);
         }
      }

      /// <summary>
      /// Default passes values through unchanged. Derived classes can coerce incoming arguments to
      /// the declared parameter or params element type.
      /// </summary>
      protected virtual object ConvertValue(object value, Type requestedType)
      {
         return value;
      }

      /// <summary>
      /// Default returns the exception unchanged. Callers always throw whatever this returns.
      /// </summary>
      protected virtual Exception ConvertException(Exception exception)
      {
         return exception;
      }
   }
}
