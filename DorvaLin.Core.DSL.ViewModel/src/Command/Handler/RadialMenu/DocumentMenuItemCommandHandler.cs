/*
 * Provides the shared execution for radial-menu items that open a document record with a given
 * document action. Subclasses supply the action and the IsExecutable rule. ExecuteAsync loads the
 * complete record through CompleteCoreDataObjectCommandTask, checks it, and navigates to the
 * record-with-list form, passing the action as a form parameter.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    public abstract class DocumentMenuItemCommandHandler : CommandHandler
    {
        private readonly INavigationService _navigationService;

        protected readonly CompleteCoreDataObjectCommandTask CompleteCoreDataObjectCommandTask;

        protected DocumentMenuItemCommandHandler(INavigationService navigationService,
            IDataObjectRepository dataObjectRepository)
        {
            _navigationService = navigationService;
            // Created once per handler and given this handler. Derived classes read it in
            // CanExecute through TryGetResult, and the base class reads it in ExecuteAsync.
            CompleteCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            ICoreDataObject coreDataObject = await CompleteCoreDataObjectCommandTask.GetResultAsync().ConfigureAwait(false);

            if (coreDataObject == null || !IsExecutable(coreDataObject))
                return CommandResult.Failure;

            // The record is both the only list entry and the main item, so the opened form gets a
            // one-item list built around this record.
            var contextItem = new DataObjectWithCustomMassDataContextItem(new[] { coreDataObject }, coreDataObject);

            _navigationService.Navigate(ExecutionContext.SourceForm,
                new IntentProperty("smartdesign.base.OpenRecordWithList"),
                new NavigationOptions()
                    .WithExportedContext(context => context.ExportMain(contextItem))
                    .WithFormParameters(parameters => parameters.WithParameter(new DocumentActionGroupParameter(DocumentAction, null))));

            // Success is returned as soon as Navigate has been called; nothing from the opened
            // form is awaited.
            return CommandResult.Success;
        }

        protected abstract DocumentAction DocumentAction { get; }
        protected abstract bool IsExecutable(ICoreDataObject coreDataObject);

        protected bool IsTypeOf(ICoreDataObject coreDataObject, string expectedType)
        {
            // Compares the TYPE field case-insensitively, so "archive" matches "ARCHIVE". A null
            // TYPE value never equals a non-null expected type.
            return string.Equals(coreDataObject[(LorleRix.DomainEntity.FieldName)"TYPE"].GetValue<string>(),
                expectedType, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
