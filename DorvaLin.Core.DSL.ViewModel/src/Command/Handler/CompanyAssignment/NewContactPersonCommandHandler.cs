/*
 * Creates a new contact person from a form that shows a data object and links it to a company
 * address. The command is offered only when the base handler allows it and the form is in read
 * mode with a data object as its primary context item. The initializer step and the defaults step
 * both find the company through GetCompanyCoreDataObject. A parent company passed in the
 * parameters wins; otherwise the form's primary data object is used, and anything that is not an
 * address yields null. After the base defaults are applied, a link to that company is added when a
 * matching link definition exists.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Base.Availability;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.CompanyAssignment
{
    /// <summary>
    /// All three command IDs run the same handler, so they share one lookup and linking path.
    /// </summary>
    [HandlerForCommand("smartdesign.address.new_contact_person")]
    [HandlerForCommand("smartdesign.address.customer.new_contact_person_for_customer")]
    [HandlerForCommand("smartdesign.address.supplier.new_contact_person_for_supplier")]
    public class NewContactPersonCommandHandler : NewContactCommandHandler
    {
        /// <summary>
        /// Supplies the link definition that connects a new contact person to its company.
        /// </summary>
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;

        public NewContactPersonCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet,
            ICreateAddressFromVCardHelper createAddressFromVCardHelper,
            ISpecialLinkDefinitionProvider specialLinkDefinitionProvider) : base(navigationService,
                                                                                 coreDataObjectFactory,
                                                                                 dataObjectRepository,
                                                                                 objectTypeDefinitionRepository,
                                                                                 mainThreadDispatcher,
                                                                                 windowManager,
                                                                                 dataObjectInitializerFactory,
                                                                                 availabilitySet,
                                                                                 createAddressFromVCardHelper)
        {
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
        }

        /// <summary>
        /// The base check must pass first; only then are the context shape and form mode looked at.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            if (base.IsExecutable(sourceForm, sourceWidget))
            {
                // The null-conditional on Context makes a form without context unavailable instead
                // of failing. A DataObjectContextItem is required because GetCompanyCoreDataObject
                // casts to it when no parent company is given. Any mode other than FormState.Read
                // makes the command unavailable.
                return sourceForm.Context?.Primary is DataObjectContextItem && sourceForm.Mode == FormState.Read;
            }
            return false;
        }

        internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
                                                                                         IFormViewModel sourceForm,
                                                                                         NewCommandParameters parameters)
        {
            // The company may be null here, when the resolved object is not an address, and it is
            // passed on to the factory as is.
            ICoreDataObject companyCoreDataObject = GetCompanyCoreDataObject(parameters, sourceForm);

            return DataObjectInitializerFactory.CreateContactPersonInitializers(objectType,
                                                                                sourceForm,
                                                                                companyCoreDataObject);
        }

        /// <summary>
        /// Returns the company address for the new contact person, or null. Example: parameters
        /// whose ParentCompanyDataObject is an Address return that object, whatever the form shows.
        /// Without a parent company, the form's primary data object is used, and if its object type
        /// name is not Address the result is null.
        /// </summary>
        protected static ICoreDataObject GetCompanyCoreDataObject(NewCommandParameters parameters,
                                                                  IFormViewModel sourceForm)
        {
            ICoreDataObject coreDataObject;

            // Parameters that do not implement INewAddressCommandParameters, or that have no
            // parent company set, fall through to the form context.
            if (parameters is INewAddressCommandParameters newAddressCommandParameters && newAddressCommandParameters.ParentCompanyDataObject != null)
            {
                coreDataObject = newAddressCommandParameters.ParentCompanyDataObject;
            }
            else
            {
                // This is a direct cast, so it throws if Context is missing or Primary is of
                // another type. IsExecutable checks this shape before the command runs.
                coreDataObject = ((DataObjectContextItem)sourceForm.Context.Primary).DataObject;
            }


            // The same type rule filters a parent company taken from the parameters, so a
            // non-address parent also yields null.
            if (!ObjectTypeNames.Address.Equals(coreDataObject.ObjectTypeName))
            {
                return null;
            }
            return coreDataObject;
        }

        protected override async Task ApplyDefaults(ICoreDataObject coreDataObject,
                                                    IFormViewModel sourceForm,
                                                    NewCommandParameters parameters)
        {
            // The base defaults are awaited first, and the company link is added only after they
            // finish.
            await base.ApplyDefaults(coreDataObject, sourceForm, parameters);

            LinkContactPersonToCompany(coreDataObject, sourceForm, parameters);
        }

        /// <summary>
        /// Looks up the company again with the same parameters and form, rather than reusing the
        /// one resolved for the initializers.
        /// </summary>
        private void LinkContactPersonToCompany(ICoreDataObject contactPersonCoreDataObject,
                                                IFormViewModel sourceForm,
                                                NewCommandParameters parameters)
        {
            ICoreDataObject companyCoreDataObject = GetCompanyCoreDataObject(parameters, sourceForm);

            // Without a company address, the method returns without adding a link and without
            // raising an error.
            if (companyCoreDataObject == null)
            {
                return;
            }

            // The link definition is chosen for the contact person object. When the provider
            // returns none, no link is added.
            ICoreLinkDefinition contactPersonToCompanyLinkDefinition = _specialLinkDefinitionProvider.GetContactPersonToCompanyLinkDefinition(contactPersonCoreDataObject);
            if (contactPersonToCompanyLinkDefinition != null)
            {
                // The link records the company's object type and GGUID together with the chosen
                // definition.
                contactPersonCoreDataObject.Links.AddLink(companyCoreDataObject.ObjectType,
                                                          companyCoreDataObject.GGUID,
                                                          contactPersonToCompanyLinkDefinition);
            }
        }
    }
}
