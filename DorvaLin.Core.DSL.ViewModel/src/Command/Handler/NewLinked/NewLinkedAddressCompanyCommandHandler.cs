/*
 * Registers a handler for one command identifier; its only behaviour of its own is to name a
 * second command identifier through NewCommandId. The constructor passes all five dependencies
 * unchanged to NewLinkedAddressCommandHandlerBase.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    [HandlerForCommand("smartdesign.address.new_linked_company")]
    public sealed class NewLinkedAddressCompanyCommandHandler : NewLinkedAddressCommandHandlerBase
    {
        /// <summary>
        /// Overrides the base class's hook with a fixed string that differs from the identifier in
        /// the attribute above.
        /// </summary>
        protected override string NewCommandId
        {
            get { return "smartdesign.address.new_company"; }
        }

        public NewLinkedAddressCompanyCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet,
            IWindowManager windowManager, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
        }
    }
}
