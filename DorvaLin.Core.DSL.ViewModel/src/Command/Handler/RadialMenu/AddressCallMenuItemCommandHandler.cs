/*
 * Runs the address radial menu's call item. The command is enabled only when the address data
 * object has a non-empty phone field, and running it starts the phone action of
 * AddressPhoneActionViewModel. A CompleteCoreDataObjectCommandTask built with this handler
 * supplies the data object. CanExecute only peeks at it and reports Indeterminate until it is
 * loaded, while ExecuteAsync waits for it. Both paths share HasPhoneNumber as the one test for a
 * usable number.
 */
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
	[HandlerForCommand("smartdesign.address.menuitem_call")]
	public class AddressCallMenuItemCommandHandler : CommandHandler
	{
		private readonly IWindowManager _windowManager;
		private readonly IPhoneCallService _phoneCallService;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

		public AddressCallMenuItemCommandHandler(IDataObjectRepository dataObjectRepository, IWindowManager windowManager,
			IPhoneCallService phoneCallService, IPopupViewModelFactory popupViewModelFactory)
		{
			_windowManager = windowManager;
			_phoneCallService = phoneCallService;
			_popupViewModelFactory = popupViewModelFactory;
			_completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
		}

		public override CommandCanExecuteState CanExecute()
		{
			// TryGetResult does not wait, so while the object is still loading the menu item stays
			// Indeterminate instead of being disabled.
			if (_completeCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject coreDataObject))
			{
				return HasPhoneNumber(coreDataObject)
					? CommandCanExecuteState.Executable
					: CommandCanExecuteState.NotExecutable;
			}
			return CommandCanExecuteState.Indeterminate;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
			// Execution can be reached without a prior Executable state, so the same check guards
			// it and shows an error dialog rather than starting a call with nothing to dial.
			if (!HasPhoneNumber(coreDataObject))
			{
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequiredInformationIsMissing);
				return CommandResult.Failure;
			}
			// The view model is created only to run its command once, with no command parameter.
			new AddressPhoneActionViewModel(_windowManager, _phoneCallService, _popupViewModelFactory, coreDataObject).ExecuteCommand.Execute(null);
			return CommandResult.Success;
		}

		private bool HasPhoneNumber(ICoreDataObject coreDataObject)
		{
			if (coreDataObject == null)
			{
				return false;
			}
			// Returns at the first phone field whose string value is non-empty. For example, if
			// the first field is empty and the second holds a number, the loop moves past the
			// first and returns true on the second.
			foreach (var phoneFieldName in FieldNames.Address.Phone.AllFieldNames)
			{
				if (!string.IsNullOrEmpty(coreDataObject[phoneFieldName].GetValue<string>()))
				{
					return true;
				}
			}
			return false;
		}
	}
}
