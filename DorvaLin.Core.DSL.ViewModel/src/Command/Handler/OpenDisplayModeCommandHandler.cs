/*
 * Handles the open-display-mode and open-table-display-mode commands by navigating to the intent
 * named in the parameters. The current mass data context item is exported as the main context.
 * CanExecute also refuses when the source form was itself opened from that intent. ExecuteAsync
 * logs navigation exceptions and returns Failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand(CommandIds.Base.OpenDisplayMode)]
	[HandlerForCommand(CommandIds.Base.OpenTableDisplayMode)]
	public class OpenDisplayModeCommandHandler : CommandHandler<OpenDisplayModeCommandParameters>
	{
		/// <summary>
		/// The logger is static, so all handler instances share it.
		/// </summary>
		private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<OpenDisplayModeCommandHandler>();

		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly INavigationService _navigationService;

		public OpenDisplayModeCommandHandler(INavigationDecisionService navigationDecisionService, INavigationService navigationService)
		{
			_navigationDecisionService = navigationDecisionService;
			_navigationService = navigationService;
		}

		public override CommandCanExecuteState CanExecute()
		{
			// If the form or its source intent is null, the left side is null and the inequality
			// holds. Example: a form opened from intent "a" with parameter "a" is NotExecutable,
			// while parameter "b" is Executable.
			if ((Parameters != null) && !string.IsNullOrEmpty(Parameters?.NavigationIntentId) && (ExecutionContext.SourceForm?.SourceIntent?.Id != Parameters.NavigationIntentId)
				&& ExecutionContext.TryGetSourceObject<IMassDataContextItem>(out _))
			{
				return CommandCanExecuteState.Executable;
			}

			return CommandCanExecuteState.NotExecutable;
		}

		public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
		{
			// Only the parameter and source-item checks are repeated here; the same-intent check
			// from CanExecute is not.
			if ((Parameters == null) || string.IsNullOrEmpty(Parameters.NavigationIntentId) || !ExecutionContext.TryGetSourceObject<IMassDataContextItem>(out var contextItem))
			{
				return Task.FromResult(CommandResult.Failure);
			}

			// The try covers both request creation and Navigate, so a failure in either is logged
			// with the intent id instead of propagating.
			try
			{
				var intentProperty = new DSL.Model.Widget.Property.IntentProperty(Parameters.NavigationIntentId);
				var navigationRequest = _navigationDecisionService.CreateNavigationRequest(ExecutionContext.SourceForm, intentProperty,
					new NavigationOptions().WithExportedContext(context => context.ExportMain(contextItem)));
				_navigationService.Navigate(navigationRequest);
				return Task.FromResult(CommandResult.Success);
			}
			catch (Exception exception)
			{
				Logger.Error($"Failed to navigate to display mode intent \"{Parameters.NavigationIntentId}\".", exception);
				return Task.FromResult(CommandResult.Failure);
			}
		}
	}
}
