/*
 * Handles the menu command that opens the calendar for a data object. ExecuteAsync first checks
 * server connectivity, then loads the object from the execution context's source.
 * ShowTeamCalendarAsync turns the object's direct permissions into permission owners. If the form
 * that raised the command already has a CalendarViewModel as its root widget, those owners become
 * its team filter. Otherwise OpenCalendar navigates to the calendar, passing the owners' GUIDs and
 * the object's start date as form parameters. No failure path navigates or filters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace
    DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.calendar.menuitem_open_calendar")]
    public class OpenTeamCalendarCommandHandler: CommandHandler
    {
        /// <summary>
        /// Injected collaborators, each assigned once in the constructor and only read afterwards.
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IBackendPermissionHandler _backendPermissionHandler;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;

        public OpenTeamCalendarCommandHandler(
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            IBackendPermissionHandler backendPermissionHandler,
            IPermissionOwnerRepository permissionOwnerRepository,
            INavigationDecisionService navigationDecisionService,
            INavigationService navigationService)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _backendPermissionHandler = backendPermissionHandler;
            _permissionOwnerRepository = permissionOwnerRepository;
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Returns Failure in three cases, checked in this order: no server connection, no
        /// ICompleteCoreDataObjectAccessor source in the context, or the accessor loading null from
        /// the repository; otherwise returns Success once the calendar is filtered or opened.
        /// </summary>
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Connectivity is checked before any loading, and this is the only failure that shows
            // the user a dialog.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            if (!ExecutionContext.TryGetSourceObject<ICompleteCoreDataObjectAccessor>(out var coreDataObjectAccessor))
            {
                return CommandResult.Failure;
            }

            var coreDataObject = await coreDataObjectAccessor.GetAsync(_dataObjectRepository);

            if (coreDataObject == null)
            {
                return CommandResult.Failure;
            }
            
            await ShowTeamCalendarAsync(coreDataObject);

            return CommandResult.Success;
        }

        private async Task ShowTeamCalendarAsync(ICoreDataObject coreDataObject)
        {
            // Only direct permissions are considered; for object types other than appointments,
            // all of them are kept.
            var permissions = coreDataObject.Permissions.Direct.AsPermissionCollection.AsEnumerable();

            // For appointments, only permissions whose role equals the backend default role for
            // that type are kept.
            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                var participantRole = _backendPermissionHandler.GetDefaultRole(coreDataObject.ObjectTypeName);

                // An empty default role leaves the list unfiltered, so an appointment with three
                // direct permissions and an empty role passes all three on.
                if (!participantRole.IsEmpty)
                {
                    // Where is deferred, so the role comparison runs only when the repository
                    // enumerates the sequence.
                    permissions = permissions.Where(permission => permission.Role.Equals(participantRole));
                }
            }
            var permissionOwners = await _permissionOwnerRepository.GetAssociatedPermissionObjects(permissions);

            // The null-conditional access and the as-cast send a missing form, a missing root
            // widget or a non-calendar root to the navigation branch.
            var calendarViewModel = ExecutionContext.SourceForm?.RootWidget as CalendarViewModel;

            if (calendarViewModel != null)
            {
                // An already open calendar is filtered in place rather than opened a second time.
                calendarViewModel.SetTeamFilter(permissionOwners);
            }
            else
            {
                OpenCalendar(coreDataObject, permissionOwners);
            }
        }

        private void OpenCalendar(
            ICoreDataObject coreDataObject,
            IEnumerable<IPermissionObject> permissionOwners)
        {
            // InitialDate is read as a nullable DateTime from the appointment Start field, and
            // ToArray materialises the owner GUIDs before navigation.
            var calendarParameter = new CalendarFormParameter
            {
                InitialDate = coreDataObject[FieldNames.Appointment.Start].GetValue<System.DateTime?>(),
                PermissionOwnerGuids = permissionOwners.Select(owner => owner.GGUID).NotNull().ToArray()
            };

            // Builds an in-app request from the source form to the "smartdesign.calendar" target,
            // attaching the calendar parameter through the options callback.
            var request = _navigationDecisionService.CreateInAppInitialNavigationRequest(
                ExecutionContext.SourceForm,
                "smartdesign.calendar",
                navigationOptions =>
                {
                    navigationOptions.WithFormParameters(parameters =>
                        {
                            parameters.WithParameter(calendarParameter);
                        });
                });

            // The request is created above but performed only here, by the navigation service.
            _navigationService.Navigate(request);
        }
    }
}
