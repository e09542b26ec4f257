using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ImTools;

namespace DryIoc
{
    /// <summary>Contains resolved services access.</summary>
    public interface IResolver
    {
        /// <summary>Resolves instance of service type from container.</summary>
        /// <param name="serviceType">Service type to search.</param>
        /// <param name="ifUnresolved">Says how to handle unresolved service.</param>
        /// <returns>Requested service instance.</returns>
        object Resolve(Type serviceType, IfUnresolved ifUnresolved);

        /// <summary>Resolves service from container and returns created service object.</summary>
        /// <param name="serviceType">Service type to search and to return.</param>
        /// <param name="serviceKey">Optional service key used to identify service registered with a key.</param>
        /// <param name="ifUnresolved">Says how to handle unresolved service.</param>
        /// <param name="requiredServiceType">(optional) Required service type that is different from <paramref name="serviceType"/>.</param>
        /// <param name="preResolveParent">Parent request.</param>
        /// <param name="args">Custom arguments.</param>
        /// <returns>Resolved service object.</returns>
        object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, Type requiredServiceType,
            Request preResolveParent, object[] args);

        /// <summary>Return all services registered for specified <paramref name="serviceType"/>.</summary>
        /// <param name="serviceType">Service type to look for.</param>
        /// <param name="serviceKey">(optional) Service key.</param>
        /// <param name="requiredServiceType">(optional) To search for services supporting <paramref name="requiredServiceType"/>.</param>
        /// <param name="preResolveParent">(optional) Pre-resolve parent request.</param>
        /// <param name="args">(optional) Custom arguments.</param>
        /// <returns>service type items.</returns>
        IEnumerable<object> ResolveMany(Type serviceType, object serviceKey, Type requiredServiceType,
            Request preResolveParent, object[] args);
    }


    /// <summary>
    /// Resolution context that holds reference to resolver and produce resolution calls.
    /// </summary>
    public interface IResolverContext : IResolver, IDisposable
    {
        /// <summary>Defines that context is disposed.</summary>
        bool IsDisposed { get; }

        /// <summary>Provides access to parent of this resolver context.</summary>
        IResolverContext Parent { get; }

        /// <summary>Provides access to root resolver context.</summary>
        IResolverContext Root { get; }

        /// <summary>Root owned scope.</summary>
        IScope SingletonScope { get; }

        /// <summary>Scope context.</summary>
        IScopeContext ScopeContext { get; }

        /// <summary>Current open scope.</summary>
        IScope CurrentScope { get; }

        /// <summary>Returns context with the new current scope.</summary>
        /// <param name="scope">New resolution scope.</param>
        /// <returns>New context.</returns>
        IResolverContext WithCurrentScope(IScope scope);

        /// <summary>Registers service instance.</summary>
        void UseInstance(Type serviceType, object instance, IfAlreadyRegistered IfAlreadyRegistered,
            bool preventDisposal, bool weaklyReferenced, object serviceKey);

        /// <summary>Registers delegate factory for the service type.</summary>
        void Use(Type serviceType, FactoryDelegate factory);

        /// <summary>Injects the properties and fields of the instance.</summary>
        void InjectPropertiesAndFields(object instance, string[] propertyAndFieldNames);
    }

    /// <summary>Adds registration functionality to container.</summary>
    public interface IRegistrator
    {
        /// <summary>Registers service factory with its setup options.</summary>
        /// <param name="factory">Service factory to register.</param>
        /// <param name="serviceType">Service type to register.</param>
        /// <param name="serviceKey">(optional) Service key.</param>
        /// <param name="ifAlreadyRegistered">(optional) Says how to handle existing factory registration.</param>
        /// <param name="isStaticallyChecked">Specifies that passed type checks are not needed.</param>
        void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered,
            bool isStaticallyChecked);

        /// <summary>Returns true if <see cref="Factory"/> is registered for specified service.</summary>
        /// <param name="serviceType">Service type.</param> <param name="serviceKey">(optional) Service key.</param>
        /// <param name="factoryType">Factory type to look for.</param> <param name="condition">(optional)</param>
        /// <returns>True if factory is registered, false - otherwise.</returns>
        bool IsRegistered(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);

        /// <summary>Removes specified factory from container.</summary>
        /// <param name="serviceType">Service type to look for.</param>
        /// <param name="serviceKey">(optional) Service key.</param>
        /// <param name="factoryType"><see cref="FactoryType"/> to remove.</param>
        /// <param name="condition">(optional) Condition to find the factory.</param>
        void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);

        /// <summary>Gets all registered services as enumerable.</summary>
        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();

        /// <summary>Returns factories for the <paramref name="serviceType"/> and <paramref name="serviceKey"/>.</summary>
        /// <param name="serviceType">Service type to look for.</param>
        /// <param name="serviceKey">(optional) Service key if specified.</param>
        /// <param name="factoryType"><see cref="FactoryType"/> to lookup.</param>
        Factory[] GetRegisteredFactories(Type serviceType, object serviceKey, FactoryType factoryType);

        /// <summary>Registers service instance.</summary>
        /// <param name="serviceType">Service type to register.</param>
        /// <param name="instance">service object instance.</param>
        /// <param name="IfAlreadyRegistered">(optional)</param> <param name="preventDisposal">(optional)</param> <param name="weaklyReferenced">(optional)</param> <param name="serviceKey">(optional)</param>
        void UseInstance(Type serviceType, object instance, IfAlreadyRegistered IfAlreadyRegistered,
            bool preventDisposal, bool weaklyReferenced, object serviceKey);

        /// <summary>Registers delegate factory for particular service type.</summary>
        /// <param name="serviceType">Service type to register delegate for.</param>
        /// <param name="factory">Delegate factory to invoke during resolution.</param>
        void Use(Type serviceType, FactoryDelegate factory);
    }


    /// <summary>Container interface, allowing to register and resolve services.</summary>
    public interface IContainer : IRegistrator, IResolverContext
    {
        /// <summary>Container rules.</summary>
        Rules Rules { get; }

        /// <summary>Container bound scope.</summary>
        IScope OwnCurrentScope { get; }

        /// <summary>Creates new container with configured rules.</summary>
        /// <returns>New container with configured rules.</returns>
        IContainer With(Rules rules, IScopeContext scopeContext, RegistrySharing registrySharing, IScope singletonScope);

        /// <summary>Creates new container with the given parent and settings.</summary>
        IContainer With(IResolverContext parent, Rules rules, IScopeContext scopeContext,
            RegistrySharing registrySharing, IScope singletonScope, IScope currentScope);

        /// <summary>Returns container where registrations are not allowed.</summary>
        /// <param name="ignoreInsteadOfThrow">(optional) Ignore registrations instead of throwing.</param>
        IContainer WithNoMoreRegistrationAllowed(bool ignoreInsteadOfThrow = false);

        /// <summary>Resolves the factory for the request.</summary>
        /// <param name="request">Context to work with.</param>
        Factory ResolveFactory(Request request);

        /// <summary>Searches and returns service factory for specified request.</summary>
        /// <param name="request">Request for service factory.</param>
        Factory GetServiceFactoryOrDefault(Request request);

        /// <summary>Returns registered service factories for the passed <paramref name="serviceType"/>.</summary>
        /// <param name="serviceType">Service type to look for.</param>
        /// <param name="bothClosedAndOpenGenerics">(optional) Set to <c>true</c> to find generic factory for closed generic service.</param>
        /// <returns>Found factories or empty.</returns>
        IEnumerable<KV<object, Factory>> GetAllServiceFactories(Type serviceType, bool bothClosedAndOpenGenerics = false);

        /// <summary>Searches and returns wrapper factory for service type, or returns null if not found.</summary>
        /// <param name="serviceType">Type to inspect for generic wrapper.</param>
        Factory GetWrapperFactoryOrDefault(Type serviceType);

        /// <summary>Returns all factories that are registered as a decorator for the specified <paramref name="serviceType"/>.</summary>
        /// <param name="serviceType">the type of service to find the decorators for.</param>
        Factory[] GetDecoratorFactoriesOrDefault(Type serviceType);

        /// <summary>Looks up decorator expression for the request.</summary>
        /// <param name="request">To get decorator.</param>
        Expression GetDecoratorExpressionOrDefault(Request request);

        /// <summary>Returns the wrapped type.</summary>
        /// <param name="serviceType">Service type.</param>
        /// <param name="requiredServiceType">Required service type.</param>
        Type GetWrappedType(Type serviceType, Type requiredServiceType);

        /// <summary>Creates constant expression from object and type.</summary>
        /// <param name="item">Object value.</param>
        /// <param name="itemType">(optional) Actual expression type.</param>
        /// <param name="throwIfStateRequired">(optional) Throws rather then return the expression which requires the state.</param>
        /// <returns>Constant expression.</returns>
        Expression GetConstantExpression(object item, Type itemType = null, bool throwIfStateRequired = false);

        /// <summary>Clears the cache for specified service.</summary>
        /// <param name="serviceType">Service type to clear cache for.</param>
        /// <param name="factoryType">(optional)</param>
        /// <param name="serviceKey">(optional) Service key to clear.</param>
        bool ClearCache(Type serviceType, FactoryType? factoryType, object serviceKey);

        /// <summary>Registers service instance.</summary>
        new void UseInstance(Type serviceType, object instance, IfAlreadyRegistered IfAlreadyRegistered,
            bool preventDisposal, bool weaklyReferenced, object serviceKey);

        /// <summary>Registers delegate factory for the service type.</summary>
        new void Use(Type serviceType, FactoryDelegate factory);
    }
}
