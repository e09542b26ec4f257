/*
 * Declares a decorator to wrap around the service registered for an interface. The abstract base
 * holds the interface type, the decorator implementation type and an optional parameter type with
 * its factory. Two generic subclasses fill these in from type arguments: one has no parameter, and
 * the other takes a factory that yields a TParameter.
 */
using System;

namespace DorvaLin.Core.Base.Service
{
    public abstract class ServiceDecorator : IServiceDeclaration
    {
        public Type InterfaceType { get; }
        internal Type DecoratorImplType { get; }
        internal Type ParameterType { get; }
        /// <summary>
        /// Null when no parameter is declared. The three-argument form passes a
        /// Func&lt;TParameter&gt; here, which is accepted as Func&lt;object&gt; because TParameter
        /// is constrained to a reference type.
        /// </summary>
        internal Func<object> ParameterFunc { get; }

        protected ServiceDecorator(Type interfaceType, Type decoratorImplType, Type parameterType = null, Func<object> parameterFunc = null)
        {
            InterfaceType = interfaceType;
            DecoratorImplType = decoratorImplType;
            ParameterType = parameterType;
            ParameterFunc = parameterFunc;
        }
    }

    public class ServiceDecorator<TInterface, TDecoratorImpl> : ServiceDecorator
        where TInterface : class
        where TDecoratorImpl : class, TInterface
    {
        public ServiceDecorator()
            : base(typeof(TInterface), typeof(TDecoratorImpl), null, null)
        {
        }
    }

    public class ServiceDecorator<TInterface, TDecoratorImpl, TParameter> : ServiceDecorator
        where TInterface : class
        where TDecoratorImpl : class, TInterface
        where TParameter : class
    {
        public ServiceDecorator(Func<TParameter> parameterFunc)
            : base(typeof(TInterface), typeof(TDecoratorImpl), typeof(TParameter), parameterFunc)
        {
        }
    }
}
