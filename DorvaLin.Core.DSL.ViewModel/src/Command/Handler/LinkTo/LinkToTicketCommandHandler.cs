/*
 * Reuses the generic link-to command for the ticket command, adding default parameters whose
 * target type is the Task object type and whose search uses a fixed intent. All other behaviour,
 * including the execute checks, the link search and the saving, comes from the base handler. It
 * keeps its own reference to the type repository because the base class holds its copy privately.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.LinkTo
{
    [HandlerForCommand("smartdesign.ticket.linkToTicket")]
    public sealed class LinkToTicketCommandHandler : LinkToCommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public LinkToTicketCommandHandler(ILinkSearchNavigationFactory linkSearchNavigationFactory, INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
            : base(linkSearchNavigationFactory, navigationService, coreDataObjectFactory, dataObjectRepository, windowManager, objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override LinkToCommandParameters CreateDefaultParameters()
        {
            // Returns null when the repository cannot resolve the Task object type, and no
            // parameters are built in that case. Only the search intent and the target type are
            // set, so no link attribute or search filter is applied.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Task, out ObjectType targetObjectType))
                return null;

            return new LinkToCommandParameters
            {
                SearchIntentId = "smartdesign.ticket.OpenLinkTicketSearch",
                TargetObjectType = targetObjectType
            };
        }
    }
}
