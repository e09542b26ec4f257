/*
 * Declares the factory that builds initializer collections for new data objects of a given object
 * type, with one general method and one method per kind of record. Every method takes the object
 * type and an optional source command identifier that defaults to null.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Initializer
{
    public interface IDataObjectInitializerFactory
    {
        /// <summary>
        /// The general entry point needs only the object type; the methods below add inputs that
        /// only their record kind needs.
        /// </summary>
        IDataObjectInitializerCollection CreateInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateCompanyInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateContactInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        /// <summary>
        /// The company object has no default, so callers must pass it before the optional source
        /// command identifier.
        /// </summary>
        IDataObjectInitializerCollection CreateContactPersonInitializers(ObjectType objectType, ICoreDataObject company, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateDocumentMemoInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateArchiveDocumentInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateFollowUpAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        /// <summary>
        /// The optional callback receives an IDataObjectInitializer and defaults to null.
        /// </summary>
        IDataObjectInitializerCollection CreateExpensesInitializers(ObjectType objectType, string sourceCommandInAppId = null, System.Action<IDataObjectInitializer> initializerConfigurator = null);
        IDataObjectInitializerCollection CreateTicketInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateEventAppointmentInitializers(ObjectType objectType, string sourceCommandInAppId = null);
        IDataObjectInitializerCollection CreateEventRegistrationInitializers(ObjectType objectType, string sourceCommandInAppId = null);
    }
}
