/*
 * Presents one direct permission entry of a record as an expandable list row whose tap toggles an
 * opened state and its arrow icon. The row icon is built from the owner type plus an optional
 * address image, and invitation and free/busy state are pushed in from outside. Conflicting
 * appointments are shown as a short list with a "more" entry that either expands inline or
 * navigates to the full list. Whether the owning form is in edit mode decides the actions offered:
 * remove in edit mode, calendar and address navigation otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using System.Runtime.CompilerServices;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items
{
    /// <summary>
    /// The wrapped entry is exposed as Object by the base class; its Owner supplies caption,
    /// description, ids and icon data for this row.
    /// </summary>
    public class InternalPermissionExpandableItemViewModel : ListItemViewModel<ICoreDirectPermissionEntry>, IInternalPermissionExpandableItemViewModel
    {
        private readonly IImageProviders _imageProviders;

        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly INavigationHelper _navigationHelper;
        /// <summary>
        /// The record that owns the permissions; its appointment start seeds the calendar
        /// navigation and RemoveEntry changes its direct permission list.
        /// </summary>
        private readonly ICoreDataObject _coreDataObject;
        /// <summary>
        /// May be null; every check uses null-conditional access, so a null form is treated as not
        /// being in edit mode.
        /// </summary>
        private readonly IFormViewModel _ownerForm;

        private bool _isOpened;

        private string _arrowIcon;

        /// <summary>
        /// Starts empty so HasConflictingItems is false until SetFreeBusyState supplies data.
        /// </summary>
        public IReadOnlyList<MassDataListItemViewModel> ConflictingItems { get; private set; } = Array.Empty<MassDataListItemViewModel>();

        public InternalPermissionExpandableItemViewModel(
            IImageProviders imageProviders,
            INavigationDecisionService navigationDecisionService,
            INavigationService navigationService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IDataObjectRepository dataObjectRepository,
            IGeneralExceptionHandler generalExceptionHandler,
            INavigationHelper navigationHelper,
            ICoreDirectPermissionEntry entry,
            ICoreDataObject coreDataObject,
            IFormViewModel ownerForm)
            : base(entry)
        {
            _imageProviders = imageProviders;
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _generalExceptionHandler = generalExceptionHandler;
            _navigationHelper = navigationHelper;
            _coreDataObject = coreDataObject;
            _ownerForm = ownerForm;

            // Both run in the constructor so Icon and ArrowIcon hold values before the first
            // binding; _isOpened starts false, so the closed indicator is chosen.
            SetupIcon();
            UpdateArrow();
        }

        /// <summary>
        /// A null display name or description becomes an empty string so bindings never receive
        /// null.
        /// </summary>
        public override string Caption => Object.Owner.DisplayName ?? string.Empty;

        public override string Description => Object.Owner.Description ?? string.Empty;

        public int OwnerOid => Object.Owner.Id;

        public GUID OwnerGuid => Object.Owner.Gguid;

        public override bool Selectable => false;

        public override bool NavigatesForward => false;

        public CorePermissionInvitationStatus? InvitationStatus { get; private set; }

        /// <summary>
        /// Derived from InvitationStatus, which is why SetInvitationStatus raises change
        /// notifications for both properties.
        /// </summary>
        public string InvitationStatusIcon =>
            InvitationStatus == null
                ? string.Empty
                : PermissionInvitationUtils.GetInvitationStatusIcon(InvitationStatus.Value);

        private void SetupIcon()
        {
            var crossImageBuilder = new CrossImageBuilder();

            // Owner types other than the three listed map to an empty resource name, which is
            // still passed to the builder.
            var imageIconName = Object.Owner.Type switch
            {
                CorePermissionOwnerType.User => "permissionowner_user",
                CorePermissionOwnerType.Group => "permissionowner_group",
                CorePermissionOwnerType.Resource => "permissionowner_resource",
                _ => string.Empty
            };

            // The type image is added first; the address image, when present, is added after it as
            // a further source of the same builder.
            crossImageBuilder.AddImageResource(imageIconName, CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading);

            var addressGuid = Object.Owner.AddressGuid;

            // Owners without an address guid get only the type image.
            if (addressGuid != null)
            {
                _imageProviders.AddressImages.AddExpandableListImageToBuilder(crossImageBuilder, addressGuid);
            }

            Icon = crossImageBuilder.Build();
        }

        public void SetInvitationStatus(CorePermissionInvitationStatus? invitationStatus)
        {
            InvitationStatus = invitationStatus;
            OnPropertyChanged(nameof(InvitationStatus));
            OnPropertyChanged(nameof(InvitationStatusIcon));
        }

        public bool IsOpenable => true;

        public bool IsOpened
        {
            get => _isOpened;
            private set
            {
                _isOpened = value;
                OnPropertyChanged();
            }
        }

        public bool HasArrow => true;

        public string ArrowIcon
        {
            get => _arrowIcon;
            private set
            {
                _arrowIcon = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public ICommand OnTapCommand => new SimpleCommand(OnTapped);

        private void OnTapped()
        {
            // ArrowIcon is stored rather than computed from IsOpened, so UpdateArrow must follow
            // every change of IsOpened or the icon goes stale.
            IsOpened = !IsOpened;
            UpdateArrow();
        }

        private void UpdateArrow()
        {
            ArrowIcon = IsOpened ? "list_item_opened_indicator" : "list_item_openeable_indicator";
        }

        /// <summary>
        /// Number of conflicting appointments shown before the "more" entry appears.
        /// </summary>
        private const int COUNT_DEFAULT_CONFLICTING_ITEMS = 5;
        private FreeBusyState _freeBusyState;
        public FreeBusyState FreeBusyState
        {
            get => _freeBusyState;
            private set
            {
                _freeBusyState = value;
                OnPropertyChanged();
            }
        }

        public bool HasConflictingItems => ConflictingItems.Any();

        public string ConflictingItemsCaption => Strings.ConflictingAppointmentsListCaption;

        public IAsyncCommand<MassDataListItemViewModel> ConflictingItemSelectedCommand =>
            new AsyncCommand<MassDataListItemViewModel>(OnConflictingItemSelectedAsync);

        private ICoreMassData _conflictingItemsMassData;

        /// <summary>
        /// Passing null clears the conflicts; every call resets to the collapsed view, so a list
        /// expanded inline earlier collapses again.
        /// </summary>
        public void SetFreeBusyState(FreeBusyState freeBusyState, ICoreMassData conflictingItemsMassData = null)
        {
            FreeBusyState = freeBusyState;

            _conflictingItemsMassData = conflictingItemsMassData;
            DisplayConflictingItems(displayAll: false);
        }

        private void DisplayConflictingItems(bool displayAll)
        {
            // A null mass data object or null Objects counts as zero items; Count enumerates the
            // sequence, which is enumerated again below.
            int countItems = _conflictingItemsMassData?.Objects?.Count() ?? 0;

            if (countItems == 0)
            {
                ConflictingItems = Array.Empty<MassDataListItemViewModel>();
            }
            else
            {
                var enumerable = _conflictingItemsMassData?.Objects ?? Enumerable.Empty<ICoreDataObject>();
                bool displayMoreVisible = false;

                if (!displayAll)
                {
                    enumerable = enumerable.Take(COUNT_DEFAULT_CONFLICTING_ITEMS);
                    // Example: 8 conflicts yield the first 5 items plus a "more" entry, 6 rows in
                    // all; exactly 5 conflicts yield 5 rows and no "more" entry because 5 < 5 is
                    // false.
                    displayMoreVisible = COUNT_DEFAULT_CONFLICTING_ITEMS < countItems;
                }

                // ToArray runs the lazy iterator once, so each item view model is created a single
                // time instead of on every enumeration.
                ConflictingItems = CreateConflictingItems(enumerable, displayMoreVisible).ToArray();
            }

            // ConflictingItems has a private auto setter without notification, so both dependent
            // properties are raised here after every rebuild.
            OnPropertyChanged(nameof(ConflictingItems));
            OnPropertyChanged(nameof(HasConflictingItems));
        }

        private IEnumerable<MassDataListItemViewModel> CreateConflictingItems(
            IEnumerable<ICoreDataObject> conflictingCoreDataObjects, bool displayMoreVisible)
        {
            foreach (var coreDataObject in conflictingCoreDataObjects)
            {
                // The last argument is true whenever the form is not in edit mode, including when
                // there is no form.
                yield return new MassDataListItemViewModel(
                    coreDataObject, null, _imageProviders, _ownerForm?.Mode != FormState.Edit);
            }

            if (displayMoreVisible)
            {
                // Appended after the real items, this entry runs DisplayAllConflictingItems when
                // used.
                yield return new ExtendedListEntryItemViewModel(
                    Strings.ListExtendedItemCaptionMoreElements,
                    new SimpleCommand(DisplayAllConflictingItems));
            }
        }

        private void DisplayAllConflictingItems()
        {
            // Outside edit mode the full list is opened by navigating with no selected item; in
            // edit mode the list is rebuilt inline with every conflicting item.
            if (_ownerForm?.Mode != FormState.Edit)
            {
                // Inside a list context item, show all items can only be displayed one level
                // below the current one, so that we cannot use our standard approach for
                // conflicting appointments here.
                NavigateToConflictingItemList(null);
            }
            else
            {
                DisplayConflictingItems(displayAll: true);
            }
        }

        private Task OnConflictingItemSelectedAsync(MassDataListItemViewModel itemViewModel)
        {
            // An item's own CustomCommand takes precedence and receives the item's Object;
            // otherwise navigation happens only outside edit mode, so in edit mode tapping a plain
            // conflict does nothing.
            if (itemViewModel.CustomCommand != null)
            {
                itemViewModel.CustomCommand.Execute(itemViewModel.Object);
            }
            else if (_ownerForm?.Mode != FormState.Edit)
            {
                NavigateToConflictingItemList(itemViewModel);
            }

            // All work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        private void NavigateToConflictingItemList(MassDataListItemViewModel selectedItem)
        {
            // To get back to the mass data list with all conflicting items in it. Remember the original context
            // behind the first appointment pointer. As long as we pass all conflicting items as custom mass data
            // explicitly, the engine will be able to distinguish the pointer that is actually causing the navigation.
            string intentName = selectedItem == null
                ? "smartdesign.base.ShowTable"
                : "smartdesign.base.OpenRecordWithList";

            // The context carries every conflicting object, not only the five shown, plus the
            // selected object, which is null for the table view.
            var contextItem = new DataObjectWithCustomMassDataContextItem(
                _conflictingItemsMassData?.Objects ?? Enumerable.Empty<ICoreDataObject>(),
                selectedItem?.Object)
            {
                Caption = Strings.ConflictingAppointmentsListCaption
            };

            // The context item is exported as the main context of this navigation, started from
            // the owning form.
            _navigationService.Navigate(
                _ownerForm,
                new IntentProperty(intentName),
                new NavigationOptions(NavigationFlags.None).WithExportedContext(context =>
                {
                    context.ExportMain(contextItem);
                }));
        }

        /// <summary>
        /// Recomputed on every read, producing new action view models each time.
        /// </summary>
        public IReadOnlyList<PermissionActionItemViewModel> LeftActionItems => GetLeftActionItems().ToArray();

        public IReadOnlyList<PermissionActionItemViewModel> RightActionItems => GetRightActionItems().ToArray();

        private IEnumerable<PermissionActionItemViewModel> GetLeftActionItems()
        {
            // Edit mode has no left actions; otherwise the calendar action is always offered and
            // the address action only when the owner has an address guid.
            if (_ownerForm?.Mode == FormState.Edit)
            {
                yield break;
            }

            yield return new PermissionActionItemViewModel(NavigateToCalendar, "command_calendar");

            if (Object.Owner.AddressGuid != null)
            {
                yield return new PermissionActionItemViewModel(NavigateToAddress, "command_contact");
            }
        }

        private IEnumerable<PermissionActionItemViewModel> GetRightActionItems()
        {
            // Removal is offered only while the form is in edit mode; otherwise the sequence is
            // empty.
            if (_ownerForm?.Mode == FormState.Edit)
            {
                yield return new PermissionActionItemViewModel(RemoveEntry, "command_user_remove");
            }
        }

        private void NavigateToCalendar()
        {
            // The calendar opens at the Start field of the owning record, which may be null, and
            // shows only this owner by passing its guid.
            var navigationRequest = _navigationDecisionService.CreateInAppInitialNavigationRequest(
                _ownerForm, "smartdesign.calendar", options =>
                {
                    options.WithFormParameters(parameters =>
                    {
                        parameters.WithParameter(new CalendarFormParameter
                        {
                            InitialDate = _coreDataObject[FieldNames.Appointment.Start].GetValue<DateTime?>(),
                            PermissionOwnerGuids = new[]
                            {
                                Object.Owner.Gguid
                            }
                        });
                    });
                });

            _navigationService.Navigate(navigationRequest);
        }

        /// <summary>
        /// Action items take a synchronous callback, so the asynchronous load is started here and
        /// not awaited.
        /// </summary>
        private void NavigateToAddress() => NavigateToAddressAsync().Forget();

        private async Task NavigateToAddressAsync()
        {
            try
            {
                if (Object.Owner.AddressGuid == null ||
                    !_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out var addressObjectType))
                {
                    return;
                }

                // Progress runs while the address record loads; the finally block finishes it on
                // every path, including failures.
                _ownerForm?.ProgressTracker?.Start();

                // Cached loading is switched off, so the address is fetched fresh from the
                // repository.
                var coreDataObject = await _dataObjectRepository.GetAsync(
                    addressObjectType, Object.Owner.AddressGuid, new DataLoadingOptions().WithCachedLoading(false));

                // No navigation happens when the address record is missing or the form was
                // unloaded during the await.
                if (coreDataObject == null || _ownerForm?.Unloaded == true)
                {
                    return;
                }

                _navigationHelper.NavigateTo(coreDataObject, _ownerForm);
            }
            catch (BackendException e)
            {
                // Only backend exceptions are reported through the handler; any other exception
                // leaves this method.
                _generalExceptionHandler.HandleOnAction(e);
            }
            finally
            {
                _ownerForm?.ProgressTracker?.Finish();
            }
        }

        private void RemoveEntry()
        {
            // Removes this entry from the owning record's direct permissions; this view model
            // itself is not changed here.
            _coreDataObject.Permissions.Direct.Remove(Object);
        }
    }
}
