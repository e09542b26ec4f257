using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using ImTools;

namespace DryIoc
{
    /// <summary>Creates the value to be stored in a scope.</summary>
    public delegate object CreateScopedValue();

    /// <summary>Converts the object to an expression.</summary>
    public interface IConvertibleToExpression
    {
        /// <summary>Returns the expression, using <paramref name="fallbackConverter"/> for nested objects.</summary>
        Expression ToExpression(Func<object, Expression> fallbackConverter);
    }

    /// <summary>Determines how services are cached and reused.</summary>
    public interface IReuse : IConvertibleToExpression
    {
        /// <summary>Lifespan of the reuse.</summary>
        int Lifespan { get; }

        /// <summary>Uniquely identifies reuse type in a given Scope. Specified together with scope name.</summary>
        object Name { get; }

        /// <summary>Determines if reuse could be applied to the request.</summary>
        bool CanApply(Request request);

        /// <summary>Returns instance expression for reused instance.</summary>
        /// <param name="request">service request.</param>
        /// <param name="serviceFactoryExpr">service expression.</param>
        /// <returns>Instance expression.</returns>
        Expression Apply(Request request, Expression serviceFactoryExpr);
    }

    /// <summary>Tracks the created and reused instances for later disposal.</summary>
    public interface IScope : IEnumerable<IScope>, IDisposable
    {
        /// <summary>Parent scope in scope stack, <c>null</c> for root.</summary>
        IScope Parent { get; }

        /// <summary>Optional scope name provided on scope creation.</summary>
        object Name { get; }

        /// <summary>Indicates that scope is disposed.</summary>
        bool IsDisposed { get; }

        /// <summary>Looks up the item stored under the <paramref name="id"/>.</summary>
        bool TryGet(out object item, int id);

        /// <summary>If service is not found in scope, then new value will be created by <paramref name="createValue"/>
        /// and stored as new entry with specified <paramref name="id"/> in current scope.</summary>
        /// <param name="id">Unique hash id to find stored service.</param>
        /// <param name="createValue">Delegate called when no item was found in scope. </param>
        /// <param name="disposalOrder">(optional) Order to dispose item in reverse to item creation.</param>
        /// <returns>Found or created service item.</returns>
        object GetOrAdd(int id, CreateScopedValue createValue, int disposalOrder = 0);

        /// <summary>Variant of <see cref="GetOrAdd"/> creating the value with a factory delegate and resolver context.</summary>
        object GetOrAddViaFactoryDelegate(int id, FactoryDelegate createValue, IResolverContext r,
            int disposalOrder = 0);

        /// <summary>Gets the item stored under <paramref name="id"/> or adds the one returned by <paramref name="createValue"/>.</summary>
        /// <param name="id">For identifying the service in Scope.</param>
        /// <param name="resolveContext">Provides temporary context to access container, scopes and disposal tracking.</param>
        /// <param name="expr">Expression resulting in service instance.</param>
        /// <param name="useFec">Passed to <paramref name="createValue"/>.</param>
        /// <param name="createValue">Called when service is not found in scope, should return service instance.</param>
        /// <param name="disposalOrder">(optional) Order to dispose item.</param>
        /// <returns>Service instance.</returns>
        object TryGetOrAddWithoutClosure(int id,
            IResolverContext resolveContext, Expression expr, bool useFec, Func<IResolverContext, Expression, bool, object> createValue,
            int disposalOrder = 0);

        /// <summary>Tracks (optionally) the disposable instance for the later disposal, and returns service back.</summary>
        /// <param name="item">Service instance to track.</param><param name="disposalOrder">(optional)</param>
        /// <returns>Returns service object.</returns>
        object TrackDisposable(object item, int disposalOrder = 0);

        /// <summary>Unconditionally registers (replace or add) the item under the id.</summary>
        void SetOrAdd(int id, object item);

        /// <summary>Stores item into scope optionally tracking the item for disposal.</summary>
        /// <returns>Current item in the scope, or new added.</returns>
        object GetOrTryAdd(int id, object item, int disposalOrder);

        /// <summary>Sets the factory used for the instance of the type.</summary>
        void SetUsedInstance(Type type, FactoryDelegate factory);

        /// <summary>Looks in current scope for previously stored instance.</summary>
        /// <param name="r">Resolver context for factory delegate.</param> <param name="type">To lookup instance by.</param>
        /// <param name="instance">Result instance.</param> <returns>True if item found, false - otherwise.</returns>
        bool TryGetUsedInstance(IResolverContext r, Type type, out object instance);

        /// <summary>Creates a copy of the scope.</summary>
        IScope Clone();
    }

    /// <summary>Stores and provides the current scope.</summary>
    public interface IScopeContext : IDisposable
    {
        /// <summary>Returns the current scope or <c>null</c>.</summary>
        IScope GetCurrentOrDefault();

        /// <summary>Changes the current scope using <paramref name="setCurrentScope"/>.</summary>
        IScope SetCurrent(SetCurrentScopeHandler setCurrentScope);
    }

    /// <summary>Matches a scope name.</summary>
    public interface IScopeName
    {
        /// <summary>Returns true if <paramref name="scopeName"/> matches.</summary>
        bool Match(object scopeName);
    }

    /// <summary>Service type with its details.</summary>
    public interface IServiceInfo
    {
        /// <summary>Service type.</summary>
        Type ServiceType { get; }

        /// <summary>Service details.</summary>
        ServiceDetails Details { get; }

        /// <summary>Creates info with the given type and details.</summary>
        IServiceInfo Create(Type serviceType, ServiceDetails details);
    }

    /// <summary>What to do when a factory is already registered.</summary>
    public enum IfAlreadyRegistered
    {
        /// <summary>Appends new default factory to existing ones</summary>
        AppendNotKeyed,
        /// <summary>Throws exception</summary>
        Throw,
        /// <summary>Keeps old registration, does nothing</summary>
        Keep,
        /// <summary>Replaces with new registration</summary>
        Replace,
        /// <summary>Appends new implementation.</summary>
        AppendNewImplementation
    }

    /// <summary>Kind of the factory.</summary>
    public enum FactoryType { Service, Decorator, Wrapper }

    /// <summary>Flags of the request.</summary>
    [Flags]
    public enum RequestFlags
    {
        /// <summary>
        /// Flag value 2. Bits 0 and 2 belong to no member.
        /// </summary>
        TracksTransientDisposable = 1 << 1,
        /// <summary>
        /// Flag value 8.
        /// </summary>
        IsSingletonOrDependencyOfSingleton = 1 << 3,
        /// <summary>
        /// Value 16. Combined with IsDirectlyWrappedInFunc it gives 16 | 512 = 528.
        /// </summary>
        IsWrappedInFunc = 1 << 4,
        /// <summary>
        /// Value 32.
        /// </summary>
        IsResolutionCall = 1 << 5,
        /// <summary>
        /// Value 64.
        /// </summary>
        OpensResolutionScope = 1 << 6,
        /// <summary>
        /// Value 128.
        /// </summary>
        StopRecursiveDependencyCheck = 1 << 7,
        /// <summary>
        /// Value 256.
        /// </summary>
        IsGeneratedResolutionDependencyExpression = 1 << 8,
        /// <summary>
        /// Value 512, the highest bit used.
        /// </summary>
        IsDirectlyWrappedInFunc = 1 << 9
    }

    /// <summary>
    /// Defines what to do if requested service is not resolved.
    /// </summary>
    public enum IfUnresolved
    {
        /// <summary>Throws an exception</summary>
        Throw,
        /// <summary>Returns default value</summary>
        ReturnDefault,
        /// <summary>Returns default value if service is not registered</summary>
        ReturnDefaultIfNotRegistered
    }

    /// <summary>Whether to cache or not factory provided expression.</summary>
    public enum FactoryCaching
    {
        /// <summary>
        /// Value 0, which is also default(FactoryCaching).
        /// </summary>
        Default,
        /// <summary>
        /// Value 1. The name is used as it stands.
        /// </summary>
        PleaseDontSetDoNotCache,
        /// <summary>
        /// Value 2. Reordering these members changes the stored integers.
        /// </summary>
        DoNotCache
    }

    /// <summary>Creates the service using the resolver context.</summary>
    public delegate object FactoryDelegate(IResolverContext r);


    /// <summary>Instructs how to process elements when resolving IEnumerable.</summary>
    public enum ResolveManyBehavior { AsLazyEnumerable, AsFixedArray }

    /// <summary>Selects the factory method for the request.</summary>
    public delegate FactoryMethod FactoryMethodSelector(Request request);

    /// <summary>Returns the parameter selector for the request.</summary>
    public delegate Func<ParameterInfo, ParameterServiceInfo> ParameterSelector(Request request);

    /// <summary>Returns the properties and fields to inject for the request.</summary>
    public delegate IEnumerable<PropertyOrFieldServiceInfo> PropertiesAndFieldsSelector(Request request);

    /// <summary>Returns the new current scope for the old one.</summary>
    public delegate IScope SetCurrentScopeHandler(IScope oldScope);

    /// <summary>Specifies how to share registrations with the parent container.</summary>
    public enum RegistrySharing
    {
        /// <summary>
        /// Value 0, which is also default(RegistrySharing).
        /// </summary>
        Share,

        /// <summary>
        /// Value 1.
        /// </summary>
        CloneButKeepCache,

        /// <summary>
        /// Value 2.
        /// </summary>
        CloneAndDropCache
    }
}
