/*
 * Declares an existing object to register as the single instance of an interface. The generic
 * subclass takes the object typed as TInterface and records typeof(TInterface), not the object's
 * runtime type.
 */
using System;

namespace DorvaLin.Core.Base.Service
{
    /// <summary>
    /// Singleton which will be register into container  
    /// </summary>
    public abstract class ServiceInstance : IServiceDeclaration
    {
        public Type InterfaceType { get; }
        public object Instance { get; }

        protected ServiceInstance(Type interfaceType, object instance)
        {
            InterfaceType = interfaceType;
            Instance = instance;
        }
    }

    public class ServiceInstance<TInterface> : ServiceInstance
        where TInterface : class
    {
        public ServiceInstance(TInterface instance)
            : base(typeof(TInterface), instance)
        {
        }
    }
}
