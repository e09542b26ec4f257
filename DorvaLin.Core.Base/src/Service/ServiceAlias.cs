/*
 * Declares a container registration that maps one interface type onto a second main interface
 * type. The generic subclass takes both types from its type arguments and passes them to the
 * abstract base, which stores them for registration code.
 */
using System;

namespace DorvaLin.Core.Base.Service
{
    /// <summary>
    /// Alias which will be register into container  
    /// </summary>
    public abstract class ServiceAlias : IServiceDeclaration
    {
        public Type InterfaceType { get; }
        /// <summary>
        /// Internal, so only code in this assembly reads the target the alias points to.
        /// </summary>
        internal Type MainInterfaceType { get; }

        protected ServiceAlias(Type interfaceType, Type mainInterfaceType)
        {
            InterfaceType = interfaceType;
            MainInterfaceType = mainInterfaceType;
        }
    }

    public class ServiceAlias<TInterface, TMainInterface> : ServiceAlias
        where TInterface : class
        where TMainInterface : class
    {
        public ServiceAlias()
            : base(typeof(TInterface), typeof(TMainInterface))
        {
        }
    }
}
