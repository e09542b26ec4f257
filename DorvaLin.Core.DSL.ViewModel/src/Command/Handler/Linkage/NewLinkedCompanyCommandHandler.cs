/*
 * Supplies the company-specific data object initializers for a new linked address record, and
 * passes the four dependencies unchanged to NewLinkedAddressCommandHandler, which holds them.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    /// <summary>
    /// Sealed, so nothing further specializes the company variant, unlike the contact handler,
    /// which stays open for the contact person handler.
    /// </summary>
    [HandlerForCommand("smartdesign.address.new_linked_company")]
    public sealed class NewLinkedCompanyCommandHandler : NewLinkedAddressCommandHandler
    {
        public NewLinkedCompanyCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
        }

        /// <summary>
        /// The parameters argument is not used: the initializers depend only on the target object
        /// type and the source form, both handed on as they are to the factory exposed by the base
        /// class.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
            IFormViewModel sourceForm, Parameter.NewLinkedCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateCompanyInitializers(objectType, sourceForm);
        }
    }
}
