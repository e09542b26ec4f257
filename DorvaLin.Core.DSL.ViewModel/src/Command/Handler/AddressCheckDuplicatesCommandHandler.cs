/*
 * Runs a manual duplicate check for an address record that has not been saved yet. IsExecutable
 * allows the command only when the duplicate-check feature is available, the execution context
 * holds a source object, that object is an Address, and its GGUID is still null. ExecuteAsync
 * passes the object and its form to the duplicate-check handler. It then turns the result into a
 * warning notification or into navigation to the found duplicate, and in the navigation case the
 * source form is dismissed.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using AppStrings = DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[Framework.Command.HandlerForCommand("smartdesign.address.check_duplicates")]
	public class AddressCheckDuplicatesCommandHandler : CommandHandler
	{
		private readonly IAddressDuplicateCheckHandler _addressDuplicateCheckHandler;
		private readonly INavigationHelper _navigationHelper;
		private readonly IWindowManager _windowManager;
		private readonly IFeatureSet _featureSet;

		public AddressCheckDuplicatesCommandHandler(
			IAddressDuplicateCheckHandler addressDuplicateCheckHandler,
			INavigationHelper navigationHelper, 
			IWindowManager windowManager, 
			IFeatureSet featureSet)
		{
			_addressDuplicateCheckHandler = addressDuplicateCheckHandler;
			_navigationHelper = navigationHelper;
			_windowManager = windowManager;
			_featureSet = featureSet;
		}

		protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			ICoreDataObject coreDataObject;

			// The conditions are checked left to right and stop at the first false one, so
			// coreDataObject is only read after TryGetSourceObject has succeeded.
			return _featureSet.AddressDuplicateCheck.IsAvailable
			       && ExecutionContext.TryGetSourceObject(out coreDataObject)
			       && coreDataObject.ObjectTypeName == ObjectTypeNames.Address
			       && IsNewRecord(coreDataObject);
		}

		private bool IsNewRecord(ICoreDataObject coreDataObject)
		{
			// A null GGUID marks a record that is not yet stored; once the record has an id, the
			// command stops being executable.
			return coreDataObject.GGUID == null;
		}

		protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			ICoreDataObject coreDataObject;

			// The source object is fetched again rather than carried over from IsExecutable; if
			// the context has none, the command ends without any message.
			if(!ExecutionContext.TryGetSourceObject(out coreDataObject))
			{
				return;
			}

			await CheckForDuplicates(sourceForm, coreDataObject);
		}

		private async Task CheckForDuplicates(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
		{
			DuplicateCheckResult duplicateCheckResult = await _addressDuplicateCheckHandler.ManualCheck(coreDataObject, sourceForm);

			// There is no default branch, so any result type other than these three does nothing.
			switch(duplicateCheckResult.ResultType)
			{
				case DuplicateCheckResult.Type.NotFound:
					ShowNotification(AppStrings.Strings.AddressDuplicateCheckNoDuplicatesFound);
					break;

				case DuplicateCheckResult.Type.NavigateToDuplicate:
					await NavigateTo(sourceForm, duplicateCheckResult.NavigationTarget);
					break;

				// A skipped check is reported to the user as a missing internet connection.
				case DuplicateCheckResult.Type.Skipped:
					ShowNotification(AppStrings.Strings.ErrorMessageRequireInternetConnection);
					break;
			}
		}

		private void ShowNotification(string message)
		{
			// Both messages, the "no duplicates" one and the connection one, use the warning icon.
			var notificationViewModel = new NotificationViewModel(message, "notification_icon_warning", null);
			_windowManager.ShowNotification(notificationViewModel);
		}

		private async Task NavigateTo(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
		{
			// The result of NavigateTo is not awaited; the source form is dismissed right after
			// the call returns.
			_navigationHelper.NavigateTo(coreDataObject);
			await sourceForm.DismissAsync();
		}
	}
}
