using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// Base implementation of the DataObject Initializer factory.
    /// </summary>
    public abstract class DataObjectInitializerFactoryBase : IDataObjectInitializerFactory
    {
        /// <summary>
        /// The app constructs factory allowing to create process parameter builders with app constructs.
        /// </summary>
        private readonly IAppConstructFactory _appConstructFactory;

        /// <summary>
        /// The app construct factory is stored without a null check. A null factory only shows up
        /// later, when CreateInitializer is called.
        /// </summary>
        protected DataObjectInitializerFactoryBase(IAppConstructFactory appConstructFactory)
        {
            _appConstructFactory = appConstructFactory;
        }

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateCompanyInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateContactInitializers(ObjectType objectType, string sourceCommandInAppId);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateContactPersonInitializers(ObjectType objectType, ICoreDataObject company, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateDocumentMemoInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateArchiveDocumentInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateFollowUpAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateExpensesInitializers(ObjectType objectType, string sourceCommandInAppId = null, System.Action<IDataObjectInitializer> initializerConfigurator = null);
        
        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateTicketInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateEventAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        
        /// <inheritdoc />
        public abstract IDataObjectInitializerCollection CreateEventRegistrationInitializers(ObjectType objectType, string sourceCommandInAppId = null);

        /// <summary>
        /// Create an initializer based on a given concrete class of this type.
        /// </summary>
        /// <typeparam name="TDataObjectInitializer"></typeparam>
        /// <returns></returns>
        protected IDataObjectInitializer CreateInitializer<TDataObjectInitializer>() where TDataObjectInitializer : class, IDataObjectInitializer
        {
            // The concrete initializer type is resolved through the app construct factory rather
            // than constructed directly. This lets the factory decide how the instance is built,
            // while callers get it typed as IDataObjectInitializer.
            return _appConstructFactory.Create<IDataObjectInitializer, TDataObjectInitializer>();
        }

        /// <summary>
        /// Create an initializer based on a given concrete class of another type.
        /// </summary>
        /// <typeparam name="TDataObjectInitializerBase"></typeparam>
        /// <typeparam name="TDataObjectInitializer"></typeparam>
        /// <returns></returns>
        protected TDataObjectInitializerBase CreateInitializer<TDataObjectInitializerBase, TDataObjectInitializer>() where TDataObjectInitializerBase : class, IDataObjectInitializer where TDataObjectInitializer : class, TDataObjectInitializerBase
        {
            // Same as the single-type overload, but the result is typed as the given base type.
            // Derived factories can then configure members of that base type without casting.
            return _appConstructFactory.Create<TDataObjectInitializerBase, TDataObjectInitializer>();
        }
    }
}
