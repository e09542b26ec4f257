/*
 * Runs from a radial menu item and starts a new survey linked to the current record. It first
 * checks for a network connection, then loads the complete data object behind the execution
 * context's source, and finally runs the open-survey-templates command with that object set as the
 * survey's source. Each failed step returns Failure before the next one runs, and only reaching
 * the end produces Success.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.questionaire.menuitem_link_to_new_questionnaire")]
    public class CreateNewLinkedSurveyMenuItemCommandHandler : CommandHandler
    {
        /// <summary>
        /// Id of the command run at the end of ExecuteAsync; the source record is attached to it
        /// through the parameters override below.
        /// </summary>
        private const string COMMANDID_OPEN_SURVEY_TEMPLATES = "smartdesign.questionaire.open_survey_templates";

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        public CreateNewLinkedSurveyMenuItemCommandHandler(
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Checked first so no repository load is attempted while offline.
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            if (!ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor completeDataObjectAccessor))
            {
                return CommandResult.Failure;
            }

            // A source that is not a complete data object accessor, or an accessor that loads to
            // null, ends the command with Failure and shows no message.
            var completeDataObject = await completeDataObjectAccessor.GetAsync(_dataObjectRepository);
            if (completeDataObject == null)
            {
                return CommandResult.Failure;
            }

            // Success is returned once this call completes, because its own outcome is not
            // inspected.
            await _commandHandlerFactory.ExecuteOnceAsync<NewSurveyParameters>(
                COMMANDID_OPEN_SURVEY_TEMPLATES,
                ExecutionContext,
                new CommandParametersOverride<NewSurveyParameters>(parameters =>
                {
                    parameters.SourceCoreDataObject = completeDataObject;
                }),
                cancellationToken);

            return CommandResult.Success;
        }
    }
}
