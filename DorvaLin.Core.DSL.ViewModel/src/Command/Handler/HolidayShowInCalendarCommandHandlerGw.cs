/*
 * Opens the calendar in-app for a holiday shown in a view-mode form, and is registered for the
 * holiday open-calendar command on the Gw backend only. CanExecute requires a form in View mode, a
 * core data object of the holiday type as source, and an available calendar in-app. ExecuteAsync
 * checks these again, then builds a calendar form parameter and hands it to the decision service,
 * which produces the initial in-app navigation request passed to the navigation service. All work
 * is synchronous, and the result is wrapped in a completed task.
 */
using System;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using LorleRix.DomainEntity;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand(CommandIds.Holiday.OpenCalendar, Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
	public class HolidayShowInCalendarCommandHandlerGw : CommandHandler
	{
		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly INavigationService _navigationService;
		private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		/// <summary>
		/// Always true; the handler keeps no per-run state, and each execution builds a new
		/// navigation request.
		/// </summary>
		public override bool AllowRepeatedExecution
		{
			get { return true; }
		}

		public HolidayShowInCalendarCommandHandlerGw(INavigationDecisionService navigationDecisionService, INavigationService navigationService,
			IInAppDefinitionRepository inAppDefinitionRepository,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
		{
			_navigationDecisionService = navigationDecisionService;
			_navigationService = navigationService;
		    _inAppDefinitionRepository = inAppDefinitionRepository;
		    _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
		}

		public override CommandCanExecuteState CanExecute()
		{
			var form = ExecutionContext.SourceForm;
			// All five conditions must hold, and they are checked left to right, so the in-app
			// lookup runs only for holiday objects in view-mode forms; the in-app definition
			// itself is discarded, since only its presence matters.
			if ((form != null) && (form.Mode == DSL.Model.Form.FormState.View)
				&& ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject)
				&& (coreDataObject?.ObjectTypeName == ObjectTypeNames.Holiday)
				&& _inAppDefinitionRepository.TryGetInApp("smartdesign.calendar", out _))
			{
				return CommandCanExecuteState.Executable;
			}

			return CommandCanExecuteState.NotExecutable;
		}

		public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
		{
			// ExecuteAsync may be invoked without a prior CanExecute call, so the same gate is
			// applied here and a failed check returns Failure instead of throwing.
			if (CanExecute() != CommandCanExecuteState.Executable)
			{
				return Task.FromResult(CommandResult.Failure);
			}

			// CanExecute does not hand back the source object, so it is fetched again for
			// OpenCalendar.
			if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject))
			{
				return Task.FromResult(CommandResult.Failure);
			}

			OpenCalendar(coreDataObject);
			return Task.FromResult(CommandResult.Success);
		}

		private void OpenCalendar(ICoreDataObject coreDataObject)
		{
			// The configuration action is a deferred lambda, so StartDt and the type definitions
			// are read when the calendar invokes it, not when this parameter is built.
			var calendarParameter = new CalendarFormParameter
			{
				CustomCalendarConfigurationAction = configurator =>
				{
					configurator.SetShowPublicHolidays(true)
						.SetShowDate(coreDataObject[FieldNames.StartDt].GetValue<DateTime?>());
					// Each object type is added only when its definition exists; if neither
					// exists, only the public-holiday and date settings apply.
					if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Appointment, out _))
					{
						configurator.AddObjectTypeName(ObjectTypeNames.Appointment);
					}
					if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Holiday, out _))
					{
						configurator.AddObjectTypeName(ObjectTypeNames.Holiday);
					}
				}
			};
			// The request starts from the source form and targets the calendar in-app by
			// identifier, carrying calendarParameter as a form parameter.
			var navigationRequest = _navigationDecisionService.CreateInAppInitialNavigationRequest(ExecutionContext.SourceForm, "smartdesign.calendar", 
				navigationOptions => navigationOptions.WithFormParameters(parameters => parameters.WithParameter(calendarParameter)));

			_navigationService.Navigate(navigationRequest);
		}
	}
}
