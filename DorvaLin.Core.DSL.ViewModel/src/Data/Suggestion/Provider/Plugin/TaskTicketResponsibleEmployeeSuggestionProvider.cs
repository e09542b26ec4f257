/*
 * Supplies responsible employee suggestions for a task through the shared user suggestion base. It
 * mirrors the employee provider but reads the group from the responsible team field and fills the
 * responsible employee suggestion field.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    /// <summary>
    /// Lists the members of the group picked in the task's responsible team field.
    /// </summary>
    [SuggestionProvider]
    public class TaskTicketResponsibleEmployeeSuggestionProvider : TaskTicketUserSuggestionProviderBase
    {
        /// <summary>
        /// This field argument is all that separates the class from the employee provider. Both
        /// repositories go to the base as given.
        /// </summary>
        public TaskTicketResponsibleEmployeeSuggestionProvider(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
            : base(objectTypeDefinitionRepository, corePermissionOwnerRepository, FieldNames.Task.ResponsibleTeam)
        {
        }

        public override FieldName FieldName
        {
            get { return FieldNames.Task.ResponsibleEmployeeSuggestions; }
        }
    }
}
