/*
 * Builds the ordered collection of initializers that fill in defaults on a new data object. Each
 * public Create…Initializers method obtains one object-specific initializer and hands it to the
 * private CreateInitializers. That initializer comes from the type-name switch, from the base
 * class's generic CreateInitializer<T>, or from an abstract hook that a platform subclass
 * implements. CreateInitializers places it inside a fixed sequence of shared initializers and then
 * appends whatever the source form contributes. A platform subclass must implement every abstract
 * hook at the bottom, including CreateInitializersFromSourceForm, which every path calls.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Create data object intializers based on ObjectType.
    /// </summary>
	public abstract class DataObjectInitializerFactory : DataObjectInitializerFactoryBase
	{
        protected DataObjectInitializerFactory(IAppConstructFactory appConstructFactory)
            :base(appConstructFactory) {}

        #region DataObjectInitializerFactoryBase

        /// <summary>
        /// The object type's name chooses the object-specific initializer. A name outside the
        /// switch in CreateObjectTypeInitializer yields null, and that null is passed on to
        /// AddInitializer as is.
        /// </summary>
        public override IDataObjectInitializerCollection CreateInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateObjectTypeInitializer(objectType.Name));
        }

        /// <summary>
        /// Every public path shares this sequence: editing owner, permission and stream come first,
        /// then the object-specific initializer, then optional values, auto number, linking,
        /// currency and alarm. Only the fourth entry and the source-form extras differ from one
        /// path to another.
        /// </summary>
        private DataObjectInitializerCollection CreateInitializers(ObjectType objectType, string sourceCommandInAppId, IDataObjectInitializer objectTypeInitializer)
        {
            var result = new DataObjectInitializerCollection();
            result.AddInitializer(CreateInitializer<EditingOwnerInitializer>());
            result.AddInitializer(CreateInitializer<PermissionInitializer>());
            result.AddInitializer(CreateInitializer<StreamInitializer>());
            result.AddInitializer(objectTypeInitializer);
            result.AddInitializer(CreateInitializer<OptionalValuesInitializer>());
            result.AddInitializer(CreateInitializer<AutoNumberInitializer>());
            result.AddInitializer(CreateInitializer<LinkingInitializer>());
            result.AddInitializer(CreateInitializer<CurrencyInitializer>());
            result.AddInitializer(CreateInitializer<AlarmInitializer>());

            // Initializers derived from the source form go after all fixed ones.
            // sourceCommandInAppId defaults to null and reaches the hook unchanged.
            foreach (var initializerFromSourceForm in CreateInitializersFromSourceForm(objectType, sourceCommandInAppId)) 
            {
                result.AddInitializer(initializerFromSourceForm);
            }
            return result;
        }

        /// <summary>
        /// The switch compares the name's string form with upper-case literals, and C# string
        /// switches match case-sensitively. So "TASK" yields a TaskObjectInitializer, while "task"
        /// or any unlisted name yields null. The method is virtual, so subclasses can add types or
        /// change the mapping.
        /// </summary>
        protected virtual IDataObjectInitializer CreateObjectTypeInitializer(LorleRix.DomainEntity.ObjectTypeName objectTypeName)
        {
            switch ((string)objectTypeName)
            {
                case "APPOINTMENT":
                    return CreateInitializer<AppointmentObjectInitializer>();
                case "TODO":
                    return CreateInitializer<TodoObjectInitializer>();
                case "TASK":
                    return CreateInitializer<TaskObjectInitializer>();
                case "PROJECT":
                    return CreateInitializer<ProjectObjectInitializer>();
                default:
                    return null;
            }
        }

        public override IDataObjectInitializerCollection CreateCompanyInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateCompanyInitializer());
        }

        public override IDataObjectInitializerCollection CreateContactInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateContactInitializer());
        }

        /// <summary>
        /// The company is passed to the hook alone; the rest of the collection is built as for
        /// every other type.
        /// </summary>
        public override IDataObjectInitializerCollection CreateContactPersonInitializers(ObjectType objectType, ICoreDataObject company, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateContactPersonInitializer(company));
        }

        public override IDataObjectInitializerCollection CreateDocumentMemoInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateInitializer<DocumentMemoObjectInitializer>());
        }

        public override IDataObjectInitializerCollection CreateArchiveDocumentInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateInitializer<ArchiveDocumentObjectInitializer>());
        }

        public override IDataObjectInitializerCollection CreateFollowUpAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateInitializer<FollowUpAppointmentObjectInitializer>());
        }

        /// <summary>
        /// The optional configurator runs on the freshly created initializer before the initializer
        /// joins the collection, so its changes are already in place when the collection is built.
        /// Passing null skips this step.
        /// </summary>
        public override IDataObjectInitializerCollection CreateExpensesInitializers(ObjectType objectType, string sourceCommandInAppId = null, Action<IDataObjectInitializer> initializerConfigurator = null)
        {
            var expenceInitializer = CreateExpensesObjectInitializer();
            if (initializerConfigurator != null) initializerConfigurator(expenceInitializer);

            return CreateInitializers(objectType, sourceCommandInAppId, expenceInitializer);
        }

        public override IDataObjectInitializerCollection CreateTicketInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            var ticketObjectInitializer = CreateTicketObjectInitializer();
            return CreateInitializers(objectType, sourceCommandInAppId, ticketObjectInitializer);
        }

        public override IDataObjectInitializerCollection CreateEventAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateEventAppointmentInitializer());
        }

        public override IDataObjectInitializerCollection CreateEventRegistrationInitializers(ObjectType objectType, string sourceCommandInAppId = null)
        {
            return CreateInitializers(objectType, sourceCommandInAppId, CreateEventRegistrationInitializer());
        }

        /// <summary>
        /// Platform-specific hooks. Company, contact, contact person, expenses, ticket and event
        /// initializers depend on the platform, so this factory cannot create them with
        /// CreateInitializer&lt;T&gt; alone.
        /// </summary>
        protected abstract IDataObjectInitializer CreateCompanyInitializer();
        protected abstract IDataObjectInitializer CreateContactInitializer();
        protected abstract IDataObjectInitializer CreateContactPersonInitializer(ICoreDataObject company);
        protected abstract IDataObjectInitializer CreateExpensesObjectInitializer();
        protected abstract IDataObjectInitializer CreateTicketObjectInitializer();
        protected abstract IEnumerable<IDataObjectInitializer> CreateInitializersFromSourceForm(ObjectType objectType, string sourceCommandInAppId = null);
        protected abstract IDataObjectInitializer CreateEventAppointmentInitializer();
        protected abstract IDataObjectInitializer CreateEventRegistrationInitializer();
        #endregion
	}
}
