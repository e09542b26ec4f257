/*
 * Builds a composite widget that shows who holds permissions on a data object. In Read mode it
 * shows one owners list plus a message for private records. In every other mode it shows one list
 * per access right (full and read, each of which form parameters can hide) and a foreign edit
 * field. LoadInitialAsync adds the children, captures the data object from the context, and only
 * then runs the init steps that read it. Permission change events re-run a refresh that updates
 * IsPrivate and HasElement, which feed the visibility condition; OnUnload removes those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelPermissionOwnersViewModel : CompositeWidgetViewModel, IInternalPermissionContainerViewModel
    {
        private readonly PermissionOwnersListViewModel _permissionOwnersListViewModel;
        private readonly Func<AccessRight, PermissionOwnersListByRightViewModel> _permissionOwnersListByRightFactory;
        private readonly MessageViewModel _messageViewModel;
        private readonly ForeignEditPermissionFieldViewModel _foreignEditPermissionFieldViewModel;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IPermissionDecision _permissionDecision;

        private ICoreDataObject _coreDataObject;

        private PermissionOwnersListByRightViewModel _permissionOwnersListFullRightViewModel;
        private PermissionOwnersListByRightViewModel _permissionOwnersListReadRightViewModel;

        public new TranslationProperty Caption => _appSpecificStrings.PermissionOwnersWidgetCaption;

        public TortaVelPermissionOwnersViewModel(PermissionOwnersListViewModel permissionOwnersListViewModel,
            Func<AccessRight, PermissionOwnersListByRightViewModel> permissionOwnersListByRightFactory,
            MessageViewModel messageViewModel, ForeignEditPermissionFieldViewModel foreignEditPermissionFieldViewModel,
            IAppSpecificStrings appSpecificStrings, IPermissionDecision permissionDecision)
        {
            // Conflict checking is switched off on the plain list handed in; the factory does the
            // same for each per-right list.
            permissionOwnersListViewModel.ConflictCheckingAllowed = false;
            _permissionOwnersListViewModel = permissionOwnersListViewModel;
            _permissionOwnersListByRightFactory = permissionOwnersListByRightFactory;
            _messageViewModel = messageViewModel;
            _foreignEditPermissionFieldViewModel = foreignEditPermissionFieldViewModel;
            _appSpecificStrings = appSpecificStrings;
            _permissionDecision = permissionDecision;

            VisibleWhenNoVisibleChildrenPresented = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            // IsPrivate and HasElement are only updated by RefreshReadModeChildren, which exits
            // early outside Read mode. Outside Read mode they therefore stay false, and only the
            // Edit-mode new-object case can make this condition true. With no data object,
            // _coreDataObject?.IsNew is null, so that case is false as well.
            VisibilityAggregator.AddConditionFunc(
                () => IsPrivate || HasElement || (Mode == FormState.Edit && _coreDataObject?.IsNew == true),
                false
            );
        }

        /// <summary>
        /// Adds a visibility condition (called by TortaVelPermissionsViewModel, as GwInternalPermissionsViewModel's).
        /// </summary>
        public void SetVisibilityCondition(Func<bool> visibilityFunc)
        {
            VisibilityAggregator.AddConditionFunc(visibilityFunc, false);
        }

        private bool HasElement { get; set; }

        private bool IsPrivate { get; set; }

        /// <summary>
        /// Setting Readonly pushes the new value to any existing per-right lists and to the foreign
        /// edit field before the change is raised.
        /// </summary>
        public override bool Readonly
        {
            get => base.Readonly;
            set
            {
                base.Readonly = value;
                UpdateReadonlyState();
                OnPropertyChanged(nameof(Readonly));
            }
        }

        /// <summary>
        /// The per-right lists are null in Read mode, before LoadInitialAsync, or when the form
        /// parameter hides that right, hence the checks. The foreign edit field comes in through
        /// the constructor, so it is set directly.
        /// </summary>
        private void UpdateReadonlyState()
        {
            if (_permissionOwnersListReadRightViewModel != null)
                _permissionOwnersListReadRightViewModel.Readonly = Readonly;

            if (_permissionOwnersListFullRightViewModel != null)
                _permissionOwnersListFullRightViewModel.Readonly = Readonly;

            _foreignEditPermissionFieldViewModel.Readonly = Readonly;
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            // Read mode gets only the list and the private message; every other mode gets the
            // per-right lists and the foreign edit field, which follow Readonly.
            if (Mode == FormState.Read)
            {
                AddChildWidget(_permissionOwnersListViewModel);
                AddChildWidget(_messageViewModel);
            }
            else
            {
                // OwnerForm or the parameter may be missing; a null parameter lets AddListWidget
                // create both lists.
                var permissionFormParameter = OwnerForm?.Parameters.GetParameter<PermissionsFormParameter>();

                // Example: VisibleAccessRights = {Read} leaves the full-access field null and
                // creates only the read list.
                _permissionOwnersListFullRightViewModel = AddListWidget(AccessRight.FullAccess, permissionFormParameter);
                _permissionOwnersListReadRightViewModel = AddListWidget(AccessRight.Read, permissionFormParameter);

                AddChildWidget(_foreignEditPermissionFieldViewModel);
            }

            await base.LoadInitialAsync(context);

            // Without a primary item carrying a data object, _coreDataObject stays null. No events
            // are then subscribed, and the refresh treats the record as neither private nor having
            // owners.
            if (context.TryGetPrimary<IContextItemWithDataObject>(out var contextItemWithDataObject))
                _coreDataObject = contextItemWithDataObject.DataObject;

            // Both init steps read _coreDataObject, so they must run after it is captured above.
            InitializeReadModeChildren();
            InitializeEditModeChildren();
        }

        private PermissionOwnersListByRightViewModel AddListWidget(AccessRight accessRight,
            PermissionsFormParameter permissionFormParameter)
        {
            // A null VisibleAccessRights shows every right; a right missing from a non-null set
            // returns null instead of a widget.
            if (permissionFormParameter?.VisibleAccessRights != null &&
                !permissionFormParameter.VisibleAccessRights.Contains(accessRight))
            {
                return null;
            }

            var permissionOwnersListViewModel = _permissionOwnersListByRightFactory(accessRight);
            // Passes the current Readonly and Disabled, so a list created after Readonly was set
            // starts in the same state.
            permissionOwnersListViewModel.SetState(true, Readonly, Disabled);

            AddChildWidget(permissionOwnersListViewModel);

            return permissionOwnersListViewModel;
        }

        private void InitializeReadModeChildren()
        {
            // The text is set in every mode, though the message widget is only added as a child in
            // Read mode.
            _messageViewModel.Message = _appSpecificStrings.PermissionOwnersWidgetPrivate;

            RefreshReadModeChildren();
        }

        private void RefreshReadModeChildren()
        {
            // Outside Read mode this is a no-op, so the change handlers and OnShownAgain do
            // nothing there.
            if (Mode != FormState.Read)
                return;

            CoreForeignAccessPermissionLevelType? coreForeignAccessPermissionLevelType =
                _coreDataObject?.Permissions.ForeignAccess.Level.Type;

            var isPrivate = coreForeignAccessPermissionLevelType == CoreForeignAccessPermissionLevelType.Private;
            // The message is shown exactly when the foreign-access level is Private. A null data
            // object gives a null type, which compares unequal, so the result is false.
            IsPrivate = _messageViewModel.Visibility = isPrivate;

            _permissionOwnersListViewModel.Visibility = true;

            // A null data object or a null collection gives null, which is read as false, and an
            // empty collection also gives false. Example: with three permissions where
            // IsPermissionOwner is true only for the second, the result is true.
            bool? hasElement = _coreDataObject?
                .Permissions.Direct.AsPermissionCollection?
                .Any(permission => _permissionDecision.IsPermissionOwner(permission));
            HasElement = hasElement.GetValueOrDefault();

            // Raised so listeners re-read Visibility, which depends on IsPrivate and HasElement
            // through the condition added in Initialize.
            OnPropertyChanged(nameof(Visibility));
        }

        private void InitializeEditModeChildren()
        {
            // Runs in every mode; the subscribed handlers call the refresh, which only acts in
            // Read mode.
            if (_coreDataObject != null)
            {
                _coreDataObject.Permissions.Direct.Changed += OnDirectPermissionsChanged;
                _coreDataObject.Permissions.ForeignAccess.Changed += OnForeignAccessPermissionsChanged;
            }

            _foreignEditPermissionFieldViewModel.Visibility = true;
        }

        private void OnDirectPermissionsChanged(ICoreDataObject coreDataObject,
            CoreDirectPermissionsChangedEventArgs eventArgs)
        {
            RefreshReadModeChildren();
        }

        private void OnForeignAccessPermissionsChanged(ICoreDataObject coreDataObject,
            CoreForeignAccessPermissionsChangedEventArgs eventArgs)
        {
            RefreshReadModeChildren();
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            RefreshReadModeChildren();
        }

        public override void OnUnload()
        {
            base.OnUnload();

            // Unsubscribes from the same object that InitializeEditModeChildren subscribed to; if
            // no data object was captured, nothing was subscribed.
            if (_coreDataObject != null)
            {
                _coreDataObject.Permissions.Direct.Changed -= OnDirectPermissionsChanged;
                _coreDataObject.Permissions.ForeignAccess.Changed -= OnForeignAccessPermissionsChanged;
            }
        }
    }
}
