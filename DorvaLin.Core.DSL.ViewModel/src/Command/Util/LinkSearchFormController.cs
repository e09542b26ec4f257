using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
    /// <summary>
    /// Answers a command handler's questions about the link search form it was started from, read
    /// from the form's LinkSearchFormParameters; without them the command was not started from a
    /// link search form.
    /// </summary>
    public class LinkSearchFormController
    {
        private readonly ICommandExecutionContext _executionContext;

        public LinkSearchFormController(ICommandExecutionContext executionContext)
        {
            _executionContext = executionContext;
        }

        private LinkSearchFormParameters Parameters
        {
            get
            {
                return _executionContext != null && _executionContext.TryGetSourceObject(out LinkSearchFormParameters parameters) ? parameters : null;
            }
        }

        public bool IsExecutedFromLinkSearchForm()
        {
            return Parameters != null;
        }

        /// <summary>
        /// True only on a link search form that does not allow creating records.
        /// </summary>
        public bool IsCreationDisallowed()
        {
            var parameters = Parameters;
            return parameters != null && !parameters.AllowCreate;
        }

        public async Task DismissLinkSearchFormAsync()
        {
            var sourceForm = _executionContext?.SourceForm;
            if (sourceForm != null)
            {
                await sourceForm.DismissAsync();
            }
        }

        public bool TryGetSourceDataObjectFromLinkSearchForm(out ICoreDataObject sourceCoreDataObject)
        {
            sourceCoreDataObject = Parameters?.SourceCoreDataObject;
            return sourceCoreDataObject != null;
        }

        public bool TryGetTargetObjectTypeFromLinkSearchForm(out ObjectType targetObjectType)
        {
            targetObjectType = Parameters?.TargetObjectType;
            return targetObjectType != null;
        }

        public ICoreLinkDefinition GetLinkDefinitionFromLinkSearchForm()
        {
            return Parameters?.LinkDefinition;
        }
    }
}
