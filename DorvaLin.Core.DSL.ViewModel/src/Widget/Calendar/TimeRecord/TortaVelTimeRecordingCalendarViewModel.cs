/*
 * Fills in the two creation hooks by running named commands once through the command handler
 * factory, and adds a toolbar. Double-tapping a date leads to CreateNewRecordWithStartTimeAsync,
 * which passes the start time as a custom initialization parameter. A phone call or appointment
 * selected in the base class leads to CreateNewRecordFromSourceAsync, which passes the source
 * record in the execution context instead. In both cases the type to create is set to the base's
 * main object type through a parameters override.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord
{
    /// <summary>
    /// Calendar variant that creates time records through the "tortavel.itdtime" commands, so new
    /// records use those command handlers instead of a generic new-record flow.
    /// </summary>
    public sealed class TortaVelTimeRecordingCalendarViewModel : TimeRecordingCalendarViewModel
    {
        public TortaVelTimeRecordingCalendarViewModel(ISession session,
            IMainThreadDispatcher mainThreadDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDefinitionRepository definitionRepository,
            IPopupViewModelFactory popupViewModelFactory,
            ICommandHandlerFactory commandHandlerFactory,
            ICalendarDataSourceFactory calendarDataSourceFactory,
            IImageProviders imageProviders,
            IWindowManager windowManager,
            IPublicHolidayProvider publicHolidayProvider,
            ICalendarRowHeightProvider rowHeightProvider,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IDateFormatter dateFormatter,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            ISettings settings)
            : base(session, mainThreadDispatcher, dateTimeInfoProvider, definitionRepository, popupViewModelFactory, commandHandlerFactory, calendarDataSourceFactory, imageProviders, windowManager, publicHolidayProvider, rowHeightProvider, radialMenuViewModelFactory, dateFormatter, scriptEvaluatorFactory, settings)
        {
        }

        protected override void InitializeToolbar()
        {
            // Buttons are added in this order. The caption update comes last, once the switch-view
            // button has been added.
            AddToolbarImageButton(Alignment.RIGHT, "command_settings", ShowRecordTypeFilterPopupCommand);
            AddToolbarSwitchViewButton();
            AddToolbarImageButton(Alignment.RIGHT, "command_calendar_select_date", ShowDatePickerCommand);
            AddToolbarGoToTodayButton();
            AddToolbarImageButton(Alignment.NONE, "command_new", CreateNewRecordCommand);
            UpdateSwitchViewButtonCaption();
        }

        protected override async Task OnDateDoubleTappedAsync(DateTime startTime, bool wholeDay)
        {
            // The wholeDay flag is ignored; the tapped time is always used as the start, including
            // for whole-day taps.
            await CreateNewRecordWithStartTimeAsync(startTime);
        }

        protected override async Task CreateNewRecordWithStartTimeAsync(DateTime startTime)
        {
            // The start time is wrapped in a custom parameter, so the new-record command gets it
            // through the initialization parameters and not through the execution context.
            var initializationParameters = new DataObjectInitializationParametersBuilder()
                .SetCustomParameter(new TimeRecordInitializationParameter(startTime))
                .Build();

            await this.CommandHandlerFactory.ExecuteOnceAsync("tortavel.itdtime.new_time_record",
                new CoreDataObjectCommandExecutionContext(this, null),
                new CommandParametersOverride<NewCommandParameters>(parameters =>
                {
                    parameters.ObjectTypeToCreate = MainObjectType;
                    parameters.InitializationParameters = initializationParameters;
                }));
        }

        protected override async Task CreateNewRecordFromSourceAsync(ICoreDataObject sourceCoreDataObject)
        {
            // Here the source record goes into the execution context, where the null object was
            // used above. Only the object type is overridden, and no initialization parameters are
            // set.
            await this.CommandHandlerFactory.ExecuteOnceAsync("tortavel.itdtime.new_linked_time_record",
                new CoreDataObjectCommandExecutionContext(this, sourceCoreDataObject),
                new CommandParametersOverride<NewLinkedCommandParameters>(parameters =>
                {
                    parameters.ObjectTypeToCreate = MainObjectType;
                }));
        }
    }
}
