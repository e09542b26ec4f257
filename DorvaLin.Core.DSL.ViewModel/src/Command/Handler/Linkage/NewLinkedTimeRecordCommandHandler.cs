/*
 * Creates new linked time records by resolving the time record type definition from the repository
 * instead of taking the target type from the form or the parameters.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.time.new_linked_timerecord")]
    public sealed class NewLinkedTimeRecordCommandHandler : NewLinkedCommandHandler
    {
        public NewLinkedTimeRecordCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
        {
        }

        /// <summary>
        /// Both arguments are ignored. The result is null when no time record definition can be
        /// resolved, because the ?. operator passes the null from the lookup through instead of
        /// throwing.
        /// </summary>
        protected override ObjectType GetTargetObjectType(IFormViewModel sourceForm, Parameter.NewLinkedCommandParameters parameters)
        {
            return GetTimeRecordDefinition()?.ObjectType;
        }

        private ObjectTypeDefinition GetTimeRecordDefinition()
        {
            // Only DefinitionNotFoundException is turned into null; any other exception from the
            // repository propagates to the caller.
            try
            {
                return ObjectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeNames.TimeRecord);
            }
            catch (DefinitionNotFoundException)
            {
                return null;
            }
        }
    }
}
