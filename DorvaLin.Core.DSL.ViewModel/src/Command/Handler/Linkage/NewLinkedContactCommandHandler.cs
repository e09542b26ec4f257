/*
 * Supplies the contact-specific data object initializers for a new linked address record, and
 * passes the four dependencies unchanged to NewLinkedAddressCommandHandler.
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
    [HandlerForCommand("smartdesign.address.new_linked_contact")]
    public class NewLinkedContactCommandHandler : NewLinkedAddressCommandHandler
    {
        public NewLinkedContactCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
        }

        /// <summary>
        /// The parameters argument is not used; the object type and source form go straight to the
        /// factory's contact initializers.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType,
            IFormViewModel sourceForm, Parameter.NewLinkedCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateContactInitializers(objectType, sourceForm);
        }
    }
}
