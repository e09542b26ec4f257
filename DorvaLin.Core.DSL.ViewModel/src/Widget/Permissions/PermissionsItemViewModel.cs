/*
 * View model for one permission entry in a permissions widget, adding edit-mode-dependent action
 * items, a capped list of conflicting appointments, and tap and arrow behaviour to the base
 * permission item. The free/busy result passed to SetFreeBusyState is kept in
 * _conflictingItemsMassData, which the row list, the "more" expansion and the exported navigation
 * contexts all read. Taps either toggle the opened state or navigate to the address context, while
 * selecting a conflicting row is serialized through an async lock. Navigation goes through the
 * navigation service with a main context exported into the target, and the calendar action first
 * builds a request through the decision service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionsItemViewModel : PermissionsItemViewModelBase, IInternalPermissionExpandableItemViewModel
    {
        #region Services

        /// <summary>
        /// Used for every navigation this item starts: address, full conflict table, single
        /// conflicting record and calendar.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly INavigationDecisionService _navigationDecisionService;

        #endregion

        #region Constructors

        public PermissionsItemViewModel(IPermissionObject permissionObject, IImageProviders imageProviders, INavigationService navigationService,
            INavigationDecisionService navigationDecisionService) 
            : base(permissionObject, imageProviders)
        {
            _navigationService = navigationService;
            _navigationDecisionService = navigationDecisionService;
        }

        /// <summary>
        /// Overrides the base image hook so the address image for the given GUID is built with the
        /// expandable-list variant.
        /// </summary>
        protected override void AddAddressImage(CrossImageBuilder imageBuilder, GUID guid)
        {
            ImageProviders.AddressImages.AddExpandableListImageToBuilder(imageBuilder, guid);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property creates a new command, and removal goes through
        /// PermissionItemRemover, which is null until assigned from outside.
        /// </summary>
        public ICommand RemoveParticipantCommand => new SimpleCommand(() => { PermissionItemRemover.RequestRemovalOf(this); });

        public ICommand OnTapCommand => new SimpleCommand(OnTap);


        /// <summary>
        /// Each read builds a new async command that routes a selected conflicting row to
        /// OnItemSelected.
        /// </summary>
        public IAsyncCommand<MassDataListItemViewModel> ConflictingItemSelectedCommand => new AsyncCommand<MassDataListItemViewModel>(OnItemSelected)
        {
            RepeatedExecutionDelayMSecs = 200
        };

        #endregion

        #region ActionItems

        private bool IsInEditMode => Mode == Model.Form.FormState.Edit;

        /// <summary>
        /// Outside edit mode the calendar item always appears and the contact item is added only
        /// for users with an address. For example, read mode with an address yields two items, and
        /// edit mode yields none.
        /// </summary>
        private IEnumerable<PermissionActionItemViewModel> GetLeftActionItems()
        {
            if (!IsInEditMode)
            {
                yield return new PermissionActionItemViewModel(OpenCalendar, "command_calendar");
            }

            if (IsUserWithAddress && !IsInEditMode)
            {
                yield return new PermissionActionItemViewModel(NavigateToAddress, "command_contact");
            }
        }
        /// <summary>
        /// Yields the remove item only when removal is enabled and the form is in edit mode, so
        /// otherwise the right list is empty.
        /// </summary>
        private IEnumerable<PermissionActionItemViewModel> GetRightActionItems()
        {
            if (IsRemovingAvailable && IsInEditMode)
            {
                yield return new PermissionActionItemViewModel(Remove, "command_user_remove");
            }
        }

        public IPermissionItemRemover PermissionItemRemover { get; set; }

        private bool _isRemovingAvailable;
        /// <summary>
        /// The setter raises a change for RightActionItems rather than for itself, because that
        /// list is rebuilt on every read and depends on this flag.
        /// </summary>
        public bool IsRemovingAvailable
        {
            get => _isRemovingAvailable;
            set
            {
                if (_isRemovingAvailable == value) return;
                _isRemovingAvailable = value;
                OnPropertyChanged(nameof(RightActionItems));
            }
        }

        /// <summary>
        /// Both lists are recomputed on each read, so bindings only see a new Mode after a change
        /// notification for these properties is raised.
        /// </summary>
        public IReadOnlyList<PermissionActionItemViewModel> LeftActionItems => GetLeftActionItems().ToArray();
        public IReadOnlyList<PermissionActionItemViewModel> RightActionItems => GetRightActionItems().ToArray();

        #endregion

        #region ConflictingItems

        public string ConflictingItemsCaption { get; } = Strings.ConflictingAppointmentsListCaption;
        public IReadOnlyList<MassDataListItemViewModel> ConflictingItems { get; private set; }
        /// <summary>
        /// False both when no conflict list has been built yet (null) and when it is empty.
        /// </summary>
        public bool HasConflictingItems => ConflictingItems?.Any() == true;

        private ICoreMassData _conflictingItemsMassData;
        private const int DEFAULT_CONFLICTING_ITEM_COUNT = 5;

        /// <summary>
        /// Counts all conflicting objects, not just the displayed ones, and yields 0 when the mass
        /// data or its Objects is null.
        /// </summary>
        private int ConflictingAppointmentsCount => _conflictingItemsMassData?.Objects?.Count() ?? 0;

        /// <summary>
        /// Every call stores the new mass data and rebuilds the list capped at 5, so any earlier
        /// in-place expansion is reset.
        /// </summary>
        public override void SetFreeBusyState(FreeBusyState freeBusyState, ICoreMassData conflictingItemsMassData)
        {
            base.SetFreeBusyState(freeBusyState, conflictingItemsMassData);
            _conflictingItemsMassData = conflictingItemsMassData;
            DisplayConflictingItems(DEFAULT_CONFLICTING_ITEM_COUNT);
        }

        /// <summary>
        /// Example: with 8 conflicts and a cap of 5, five rows plus a "more" entry are shown.
        /// Expanding in edit mode calls this with a cap of 8, which gives eight rows, limited is
        /// false and no entry is added. With exactly 5 conflicts, limited is false, so no entry
        /// appears.
        /// </summary>
        private void DisplayConflictingItems(int cap)
        {
            var limitedConflictingCoreDataObjects = (_conflictingItemsMassData?.Objects ?? Enumerable.Empty<ICoreDataObject>())
                .Take(cap);

            var limited = cap < ConflictingAppointmentsCount;

            ConflictingItems = CreateConflictingItems(limitedConflictingCoreDataObjects, limited).ToArray();

            OnPropertyChanged(nameof(ConflictingItems));
            OnPropertyChanged(nameof(HasConflictingItems));
        }

        private IEnumerable<MassDataListItemViewModel> CreateConflictingItems(IEnumerable<ICoreDataObject> conflictingCoreDataObjects, bool limited)
        {
            // The flag passed on is the inverse of edit mode, so it is true only outside edit
            // mode.
            var navigatesForward = !IsInEditMode;

            foreach (var conflictingCoreDataObject in conflictingCoreDataObjects)
            {
                yield return new MassDataListItemViewModel(conflictingCoreDataObject, null, ImageProviders, navigatesForward);
            }

            // The "more" entry is appended after the capped rows, and only when rows were cut off.
            if (!limited) yield break;
            yield return new ExtendedListEntryItemViewModel(Strings.ListExtendedItemCaptionMoreElements, new SimpleCommand(ShowMoreItems));
        }

        /// <summary>
        /// In edit mode the list expands in place to the full count. Otherwise the full table opens
        /// in a new view, with every conflicting object exported as the main context.
        /// </summary>
        private void ShowMoreItems()
        {
            if (IsInEditMode)
            {
                DisplayConflictingItems(ConflictingAppointmentsCount);
                return;
            }
            var contextItem = CreateContextItem();
            contextItem.Caption = ExtendedConflictTableCaption();
            // The cast selects the ContextItemDefinition overload for the null argument.
            contextItem.Initialize((ContextItemDefinition)null);
            var options = new NavigationOptions().WithExportedContext(context =>
            {
                context.ExportMain(contextItem);
            });
            _navigationService.Navigate(null, new IntentProperty("smartdesign.base.ShowTable"), options);
        }

        /// <summary>
        /// Builds the caption from the permission object's display name, followed by the associated
        /// record's default description in parentheses when the weak reference still holds it, e.g.
        /// "Name (Description)".
        /// </summary>
        private string ExtendedConflictTableCaption()
        {
            AssociatedCoreDataObject.TryGetTarget(out var myDataObject);
            var sb = new StringBuilder();
            sb.Append(Object.DisplayName);
            if (myDataObject != null)
            {
                sb.Append(" (" + myDataObject[FieldNames.DefaultDescription].DisplayValue + ")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The context always carries the whole conflict set, or an empty array when there is no
        /// mass data, plus an optional selected object.
        /// </summary>
        private DataObjectWithCustomMassDataContextItem CreateContextItem(ICoreDataObject selectedDataObject = null)
        {
            return new DataObjectWithCustomMassDataContextItem(_conflictingItemsMassData?.Objects ?? Array.Empty<ICoreDataObject>(),
                selectedDataObject);
        }

        /// <summary>
        /// Takes the <see cref="_itemSelectedLock"/> so that <see cref="OnItemSelected"/> is not run again until the end of its execution.
        /// If the lock was taken, the item's custom command is executed, or else <see cref="NavigateToConflictingItem"/> is called outside edit mode.
        /// </summary>
        /// <param name="itemViewModel"></param>
        private async Task OnItemSelected(MassDataListItemViewModel itemViewModel)
        {
            // When TryLock yields false because a selection is still running, this tap is dropped
            // rather than queued.
            if (await _itemSelectedLock.TryLock())
            {
                try
                {
                    if (itemViewModel.CustomCommand != null)
                    {
                        itemViewModel.CustomCommand.Execute(itemViewModel.Object);
                    }
                    else if (!IsInEditMode)
                    {
                        NavigateToConflictingItem(itemViewModel);
                    }
                }
                finally
                {
                    // Releasing in finally keeps an exception from the custom command or the
                    // navigation from leaving the lock held and blocking later selections.
                    this._itemSelectedLock.Release();
                }
            }
        }
        /// <summary>
        /// Exports all conflicting objects with the tapped row's object as the selected one, then
        /// opens it as a record with a list.
        /// </summary>
        private void NavigateToConflictingItem(MassDataListItemViewModel itemViewModel)
        {
            var options = new NavigationOptions().WithExportedContext((context) =>
            {
                context.ExportMain(CreateContextItem(itemViewModel.Object));
            });
            _navigationService.Navigate(null, new IntentProperty("smartdesign.base.OpenRecordWithList"), options);
        }

        // ReSharper disable once InconsistentNaming
        private readonly AsyncLock _itemSelectedLock = new AsyncLock();
        #endregion

        #region Arrow and OnTap behavior

        private bool _isOpenable;
        /// <summary>
        /// The setter always recomputes the arrow, even when the value is unchanged, and raises no
        /// change notification for IsOpenable itself.
        /// </summary>
        public bool IsOpenable
        {
            get => _isOpenable;
            set
            {
                _isOpenable = value;
                SetArrowIcon();
            }
        }

        private bool _isOpened;
        /// <summary>
        /// The setter is private, so only OnTap toggles this value and updates the arrow.
        /// </summary>
        public bool IsOpened
        {
            get => _isOpened;
            private set
            {
                _isOpened = value;
                SetArrowIcon();
                OnPropertyChanged(nameof(IsOpened));
            }
        }

        public string ArrowIcon { get; private set; }

        /// <summary>
        /// The openable state takes precedence and shows the opened or openable indicator.
        /// Otherwise the plain arrow appears only when address navigation is possible, and null
        /// makes HasArrow false.
        /// </summary>
        private void SetArrowIcon()
        {
            if (IsOpenable)
            {
                ArrowIcon = IsOpened
                    ? "list_item_opened_indicator"
                    : "list_item_openeable_indicator";
            }
            else if (CanNavigateToAddress)
            {
                ArrowIcon = "ic_arrow";
            }
            else
            {
                ArrowIcon = null;
            }
            OnPropertyChanged(nameof(ArrowIcon));
            OnPropertyChanged(nameof(HasArrow));
        }

        /// <summary>
        /// Requires Read mode specifically, so any FormState other than Read and Edit disables
        /// address navigation.
        /// </summary>
        private bool CanNavigateToAddress => IsUserWithAddress && Mode == Model.Form.FormState.Read;

        /// <summary>
        /// An expandable item is never selectable even if it has an address, because its tap
        /// toggles instead of navigating.
        /// </summary>
        public override bool Selectable => !IsOpenable && CanNavigateToAddress;

        public override bool NavigatesForward => Selectable;

        private void Remove()
        {
            PermissionItemRemover.RequestRemovalOf(this);
        }

        public bool HasArrow => ArrowIcon != null;
        public WeakReference<ICoreDataObject> AssociatedCoreDataObject { get; set; }

        /// <summary>
        /// Tapping an expandable item only toggles it. Otherwise the tap navigates when address
        /// navigation is allowed and does nothing when it is not.
        /// </summary>
        internal void OnTap()
        {
            if (IsOpenable)
            {
                IsOpened = !IsOpened;
                return;
            }

            if (!CanNavigateToAddress) 
                return;

            NavigateToAddress();
        }

        #endregion

        #region ActionItems functions

        /// <summary>
        /// Being lazy, the target context is built only when its Value is read inside the export
        /// callback during navigation.
        /// </summary>
        public Lazy<IContextItem> ContextToNavigateLazy { get; set; }

        /// <summary>
        /// Rechecks CanNavigateToAddress because the contact action item only checks
        /// IsUserWithAddress and non-edit mode, and it returns early when no context has been
        /// supplied.
        /// </summary>
        private void NavigateToAddress()
        {
            if (ContextToNavigateLazy == null) return;
            if (!CanNavigateToAddress)
                return;
            var options = new NavigationOptions().WithExportedContext((exportedContext) =>
            {
                exportedContext.ExportMain(ContextToNavigateLazy.Value);
            });

            _navigationService.Navigate(null, new IntentProperty("smartdesign.base.OpenRecordWithList"), options);
        }

        /// <summary>
        /// Builds an in-app initial request for the calendar with a form parameter, then hands it
        /// to the navigation service.
        /// </summary>
        private void OpenCalendar()
        {
            var navigationRequest = _navigationDecisionService
                .CreateInAppInitialNavigationRequest(null, "smartdesign.calendar",
                    options => options
                        .WithFormParameters(p =>
                            p.WithParameter(CreateParameterForCalendarOpening()))
                );

            _navigationService.Navigate(navigationRequest);
        }

        /// <summary>
        /// Returns null when the associated record has been collected or the object's GGUID is
        /// null. Otherwise it uses the record's appointment start as the initial date and this
        /// permission object's GGUID as the single owner.
        /// </summary>
        private CalendarFormParameter CreateParameterForCalendarOpening()
        {
            AssociatedCoreDataObject.TryGetTarget(out var coreDataObject);
            if (coreDataObject == null || Object.GGUID == null) return null;

            var calendarParameter = new CalendarFormParameter();
            calendarParameter.InitialDate = coreDataObject[FieldNames.Appointment.Start].GetValue<DateTime>();
            calendarParameter.PermissionOwnerGuids = new[] { Object.GGUID };
            return calendarParameter;
        }
        #endregion
    }
}
