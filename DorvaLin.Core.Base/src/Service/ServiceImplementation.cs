/*
 * Declares that an interface is to be served by a concrete implementation type. The generic
 * subclass takes both types from its type arguments. Its constraint that TImplementation
 * implements TInterface lets the compiler reject a mismatched pair.
 */
using System;

namespace DorvaLin.Core.Base.Service
{
    /// <summary>
    /// Service which will be register into container  
    /// </summary>
    public abstract class ServiceImplementation : IServiceDeclaration
    {
        public Type InterfaceType { get; }
        /// <summary>
        /// Internal, so only this assembly's registration code reads the concrete type.
        /// </summary>
        internal Type ImplementationType { get; }

        protected ServiceImplementation(Type interfaceType, Type implementationType)
        {
            InterfaceType = interfaceType;
            ImplementationType = implementationType;
        }
    }

    public class ServiceImplementation<TInterface, TImplementation> : ServiceImplementation
        where TInterface : class
        where TImplementation : class, TInterface
    {
        public ServiceImplementation()
            : base(typeof(TInterface), typeof(TImplementation))
        {
        }
    }
}
