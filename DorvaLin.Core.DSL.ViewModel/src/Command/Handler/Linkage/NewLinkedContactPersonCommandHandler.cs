/*
 * Builds initializers for a new contact person linked to a company. It finds the company first in
 * the command parameters and otherwise in the source form's primary context item. It hands that
 * company to the factory only when its object type name matches the address type, and hands null
 * otherwise.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("dorvalin.internal.new_linked_contact_person")]
    public sealed class NewLinkedContactPersonCommandHandler : NewLinkedContactCommandHandler
    {
        public NewLinkedContactPersonCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
        }

        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
            IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            // May be null when the resolved object is not an address, so the factory must accept a
            // missing company.
            ICoreDataObject companyDataObject = GetCompanyCoreDataObject(parameters, sourceForm);

            return DataObjectInitializerFactory.CreateContactPersonInitializers(objectType, sourceForm, companyDataObject);
        }

        /// <summary>
        /// Parameters take priority: a non-null ParentCompanyDataObject wins even when the form
        /// holds a different primary object.
        /// </summary>
        private static ICoreDataObject GetCompanyCoreDataObject(NewLinkedCommandParameters parameters, IFormViewModel sourceForm)
        {
            ICoreDataObject companyDataObject;

            // The "as" cast gives null when parameters is null or is a NewLinkedCommandParameters
            // that does not implement INewAddressCommandParameters; either case falls back to the
            // form.
            var addressCommandParameters = parameters as INewAddressCommandParameters;
            if (addressCommandParameters != null && addressCommandParameters.ParentCompanyDataObject != null)
            {
                // if present, company dataobject is provided by command parameters
                companyDataObject = addressCommandParameters.ParentCompanyDataObject;
            }
            else
            {
                // otherwise it will be extracted from source form
                companyDataObject = ((DataObjectContextItem)sourceForm.Context.Primary).DataObject;
            }

            // creating a new company person linked to another company person DataObject is not allowed
            if (!((UpperCaseString)ObjectTypeNames.Address).Equals((UpperCaseString)companyDataObject.ObjectTypeName))
                return null;

            return companyDataObject;
        }
    }
}
