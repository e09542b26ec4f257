/*
 * Turns backend exceptions raised while loading data or while running an action into error
 * dialogs. Both public entry points cast the exception to dynamic, so the private overload
 * matching its runtime type is chosen at run time. Each overload picks a localized message. The
 * exception's own display text overrides that message, and the dialog manager shows the result
 * under the default error title.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling
{
	public class GeneralExceptionHandler : IGeneralExceptionHandler, Service.ErrorHandling.IGeneralExceptionHandler
	{
		private readonly IDialogManager _dialogManager;

		public GeneralExceptionHandler(IDialogManager dialogManager)
		{
			_dialogManager = dialogManager;
		}

		public void HandleOnLoad(BackendException exception)
		{
			// Runtime binding picks the most derived matching overload. A NoConnectionException
			// gives the no connection message and a RequestCanceledException shows nothing. A
			// ForbiddenException has no load overload, so it falls to the BackendException one and
			// shows the data cannot be loaded message.
			HandleLoadException(exception as dynamic);
		}

		public void HandleOnAction(BackendException exception)
		{
			// Same dispatch for actions, with different texts. NoConnectionException asks for an
			// internet connection here, and ForbiddenException gets the no permission message.
			// OfflineNotFoundException has no action overload, so it falls to BackendException and
			// shows the unknown error message.
			HandleActionException(exception as dynamic);
		}

		private void HandleActionException(ForbiddenException forbiddenException)
		{
			ShowBackendErrorPopUp(forbiddenException, Strings.ErrorMessageNoPermission);
		}

		private void HandleActionException(NoConnectionException noConnectionException)
		{
			ShowBackendErrorPopUp(noConnectionException, Strings.ErrorMessageRequireInternetConnection);
		}

		private void HandleLoadException(NoConnectionException noConnectionException)
		{
			ShowBackendErrorPopUp(noConnectionException, Strings.ErrorMessageNoConnection);
		}

		private void HandleLoadException(OfflineNotFoundException offlineNotFoundException)
		{
			ShowBackendErrorPopUp(offlineNotFoundException, Strings.ErrorMessageDataNotAvailableOffline);
		}

		/// <summary>
		/// Canceled requests are ignored on both paths, so no dialog appears for them.
		/// </summary>
		private void HandleLoadException(RequestCanceledException requestCanceledException) { return; }

		private void HandleActionException(RequestCanceledException requestCanceledException) { return; }

		private void HandleActionException(BackendException backendException)
		{
			ShowBackendErrorPopUp(backendException, Strings.ErrorMessageUnknownError);
		}

		private void HandleLoadException(BackendException backendException)
		{
			ShowBackendErrorPopUp(backendException, Strings.ErrorMessageDataCanNotBeLoaded);
		}

		private void HandleLoadException(Exception exception)
		{
			throw exception;
		}

		private void HandleActionException(Exception exception)
		{
			throw exception;
		}

		/// <summary>
		/// The exception's ErrorMessageToDisplay replaces the passed message unless it is null,
		/// empty or whitespace only.
		/// </summary>
		private void ShowBackendErrorPopUp(BackendException exception, string message, string title = null)
		{
			if (!string.IsNullOrWhiteSpace(exception.ErrorMessageToDisplay))
			{
				message = exception.ErrorMessageToDisplay;
			}

			ShowErrorPopUp(message, title);
		}

		/// <summary>
		/// A null or empty title becomes Strings.ErrorTitle. The only caller never passes a title,
		/// so every dialog from this class uses that default title.
		/// </summary>
		private void ShowErrorPopUp(string message, string title = null)
		{
			if (string.IsNullOrEmpty(title))
			{
				title = Strings.ErrorTitle;
			}

			_dialogManager.ShowDialog(title, message);
		}
	}
}
