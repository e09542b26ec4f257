/*
 * Runs the address radial menu's email item. The target address is the Email field chosen by the
 * object's StandardEmailIndex. As with the call item, the data object comes from a
 * CompleteCoreDataObjectCommandTask: CanExecute stays Indeterminate until it is loaded, and
 * ExecuteAsync waits for it. Execution shows an error when the address is null or empty, asks for
 * confirmation through AddressUtil, and passes the address to the messaging service only after the
 * user confirms.
 */
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
	[HandlerForCommand("smartdesign.address.menuitem_email")]
	public class AddressSendEmailMenuItemCommandHandler : CommandHandler
	{
		private readonly IWindowManager _windowManager;
		private readonly IMessagingService _messagingService;
		private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

		public AddressSendEmailMenuItemCommandHandler(IDataObjectRepository dataObjectRepository, IWindowManager windowManager, IMessagingService messagingService)
		{
			_windowManager = windowManager;
			_messagingService = messagingService;
			_completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
		}

		public override CommandCanExecuteState CanExecute() {
			// Until the object has loaded, no address can be read, so the state is Indeterminate
			// instead of NotExecutable.
			if (_completeCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject coreDataObject)) {
				return !string.IsNullOrEmpty(GetEMailAddress(coreDataObject)) ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
			}
			return CommandCanExecuteState.Indeterminate;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken()) {
			var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
			var emailAddress = GetEMailAddress(coreDataObject);
			if (string.IsNullOrEmpty(emailAddress))
			{
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequiredInformationIsMissing);
				return CommandResult.Failure;
			}
			// If the user declines, the handler returns Failure without showing any further
			// dialog.
			if (!await AddressUtil.ConfirmToComposeEmailAsync(_windowManager, coreDataObject))
			{
				return CommandResult.Failure;
			}
			_messagingService.SendEmail(emailAddress);
			return CommandResult.Success;
		}

		private string GetEMailAddress(ICoreDataObject coreDataObject) {
			// The null-conditional turns a null object into a null index, so a missing object ends
			// up treated the same as a missing address.
			var standardEmailIndex = coreDataObject?[FieldNames.Address.StandardEmailIndex].GetValue<int?>();
			if (standardEmailIndex == null) {
				return null;
			}
			// The stored index picks which numbered Email field is read. For example, an index of
			// 2 reads the field named by Email.Index(2).
			return coreDataObject[FieldNames.Address.Email.Index(standardEmailIndex.Value)].GetValue<string>();
		}
	}
}
