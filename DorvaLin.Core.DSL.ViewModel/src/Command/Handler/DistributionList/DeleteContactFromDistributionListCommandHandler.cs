/*
 * Binds the base removal flow to a command id. The source record is the distribution list, and the
 * contact is chosen from the mass data of the contact list widget. CanExecute allows the command
 * only when the completed source record is editable and its status is not the last possible value.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Distribution;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand("dorvalin.internal.delete_contact_from_distribution")]
    public class DeleteContactFromDistributionListCommandHandler : DeleteConnectionBetweenContactAndDistributionListCommandHandlerBase
    {
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        protected override ICoreDataObject DistributionList => SourceRecord;
        protected override ICoreDataObject Contact => PickedRecord;

        public DeleteContactFromDistributionListCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector, Framework.Layout.IWindowManager windowManager) : base(backend, windowManager)
        {
            _coreDataObjectSelector = coreDataObjectSelector;
            // Created once; CanExecute reads its result on every call.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(null, this);
        }

        protected override async Task<ICoreDataObject> PickRecordAsync(IFormViewModel sourceForm)
        {
            // Any widget other than DistributionContactListViewModel yields null here, so the base
            // class stops without picking.
            var widget = ExecutionContext?.SourceWidget as DistributionContactListViewModel;
            var sourceMassDataItem = widget?.GetClonedMassDataContextItem();

            if (sourceMassDataItem != null)
            {
                // The command's label and an empty string are passed through unchanged to the
                // selector.
                return await _coreDataObjectSelector.SelectAsync(sourceForm, sourceMassDataItem, Definition.Label, "");
            }

            return null;
            
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Without a completed source record the command is disabled.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var sourceRecord))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            if (!RecordIsEditable(sourceRecord) || !RecordNotClosed(sourceRecord))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        private bool RecordIsEditable(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return false;
            }

            return coreDataObject.Editable;
        }

        private bool RecordNotClosed(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return false;
            }

            var statusField = coreDataObject[FieldNames.EmailDistributionList.Status];
            var status = statusField.GetValue<Framework.Data.ValueType.ISuggestedValue>();
            // The last possible value counts as the closed state. For example, if the possible
            // values are A, B and C and the first selected value is C, the record is closed.
            var lastPossibleValue = statusField.Definition.PossibleValues.LastOrDefault();
            var distributionListStatus = status?.Values?.FirstOrDefault();
            
            // An empty status counts as not closed, so the command stays enabled.
            return distributionListStatus == null || !distributionListStatus.Equals(lastPossibleValue);
        }
    }
}
