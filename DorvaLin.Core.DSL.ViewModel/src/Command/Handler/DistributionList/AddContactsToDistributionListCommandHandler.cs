/*
 * Adds address records as contacts to a distribution list: the distribution list is the record the
 * command starts from, and an address is the record the user picks. The base handler does the
 * picking and connecting through the overridden properties. CanExecute only adds a gate: the
 * completed source record must be loaded, editable and not in the final status value. Until that
 * record is available, the state stays Indeterminate.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    [HandlerForCommand(CommandName)]
    public class AddContactsToDistributionListCommandHandler : ConnectDistributionListAndContactCommandHandlerBase
    {
        internal const string CommandName = "smartdesign.distribution.add_contacts_to_distribution";
        /// <summary>
        /// Holds the task that loads the complete source record; CanExecute reads its result and
        /// never waits for it.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;
        protected override ObjectTypeName RecordTypeNameToPick => ObjectTypeNames.Address;
        protected override ICoreDataObject DistributionList => SourceRecord;
        protected override ICoreDataObject Contact => PickedRecord;
        protected override IQueryFilter FilterForPickableRecords { get; }

        public AddContactsToDistributionListCommandHandler(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector,
            IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
            : base(backend, coreDataObjectSelector, windowManager, objectTypeDefinitionRepository)
        {
            // Created once per handler, so every CanExecute call asks the same task for its
            // result.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(null, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // TryGetResult fails while the record is still loading, so the command is neither
            // enabled nor disabled yet.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject cachedDataObject))
                return CommandCanExecuteState.Indeterminate;

            // Both checks must pass; a null record fails either one and disables the command.
            if (!RecordIsEditable(cachedDataObject) ||
                !RecordNotClosed(cachedDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        private bool RecordIsEditable(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
                return false;
            return coreDataObject.Editable;
        }

        /// <summary>
        /// Treats a list as closed when its status holds the last value the field definition
        /// offers. For example, with three possible values, a record holding the third one returns
        /// false.
        /// </summary>
        private bool RecordNotClosed(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
                return false;

            ICoreField statusField = coreDataObject[FieldNames.EmailDistributionList.Status];
            ISuggestedValue statusValue = statusField.GetValue<ISuggestedValue>();
            IPossibleValue lastPossibleValue = statusField.Definition.PossibleValues.LastOrDefault();
            // The status may be missing or hold no values; actualValue is then null.
            IPossibleValue actualValue = statusValue?.Values?.FirstOrDefault();

            // A list with no status value counts as not closed, so the command stays available for
            // it.
            return actualValue == null || !actualValue.Equals(lastPossibleValue);
        }
    }
}
