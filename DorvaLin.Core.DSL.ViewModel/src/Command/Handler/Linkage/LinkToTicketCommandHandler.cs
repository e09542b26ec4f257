/*
 * Specializes the link-to command so that it needs no parameters from the command definition. When
 * it runs with default parameters, they carry a fixed search intent and the object type resolved
 * from ObjectTypeNames.Task. IsExecutable and ExecuteAsync are inherited unchanged. The base class
 * keeps its repository private, so this class stores its own reference for building the defaults.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.ticket.linkToTicket")]
    public sealed class LinkToTicketCommandHandler : LinkToCommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public LinkToTicketCommandHandler(INavigationService navigationService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler,
            IGeneralExceptionHandler generalExceptionHandler, ILinkSearchNavigationRequestFactory linkSearchNavigationRequestFactory)
            : base(navigationService, objectTypeDefinitionRepository, linkHandler, generalExceptionHandler, linkSearchNavigationRequestFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// If ObjectTypeNames.Task has no definition, null is returned instead of parameters. The
        /// inherited TryGetTargetObjectType treats null parameters as having no target type, so the
        /// command is then not executable.
        /// </summary>
        protected override LinkToCommandParameters CreateDefaultParameters()
        {
            try
            {
                // Because SearchIntent is set, the inherited ExecuteAsync takes the intent-based
                // navigation branch. The target type is still needed to pass its non-null check.
                return new LinkToCommandParameters
                {
                    SearchIntent = "smartdesign.ticket.OpenLinkTicketSearch",
                    TargetObjectType =
                        _objectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeNames.Task).ObjectType
                };
            }
            catch (DefinitionNotFoundException)
            {
                return null;
            }
        }
    }
}
