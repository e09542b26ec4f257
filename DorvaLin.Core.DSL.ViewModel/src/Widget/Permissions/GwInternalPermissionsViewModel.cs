/*
 * Builds the internal-permissions widget for one data object and picks its child widgets by form
 * mode. In view mode it shows an invitation response, when the user is invited, and the owners
 * list. In edit mode it shows one section per permission access right, an invited section and a
 * more-rights container that collects some of those sections. LoadInitialAsync adds all children
 * before the base load runs. In edit mode, readonly and enabled changes on this widget are pushed
 * down to the injected children through UpdateChildStates, which also runs after every
 * ApplyContext.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class GwInternalPermissionsViewModel : CompositeWidgetViewModel, IInternalPermissionContainerViewModel, IAutoCreateChildrenWidgetViewModel
    {
        private readonly PermissionOwnersListViewModel _permissionOwnersListViewModel;
        private readonly ForeignEditPermissionFieldViewModel _foreignEditPermissionFieldViewModel;
        /// <summary>
        /// Any of the injected view models and factories may be null; each step that uses one
        /// checks it first and skips that child when it is missing.
        /// </summary>
        private readonly Func<AccessRight, PermissionOwnersListByRightViewModel> _sectionByRightViewModelFactory;
        private readonly Func<ICoreDataObject, InternalPermissionEditSectionInvitedViewModel> _sectionInvitedViewModelFactory;
        private readonly MoreRightsViewModel _moreRightsViewModel;
        private readonly Func<ICoreDataObject, InternalPermissionInvitationResponseViewModel> _respondToInvitationViewModelFactory;
        private readonly IAccessRightRepository _accessRightRepository;
        private readonly IAppSpecificStrings _appSpecificStrings;
        /// <summary>
        /// Set only in LoadInitialAsync when a data object is found, so until then it stays false
        /// and UpdateChildStates treats the permission lists as readonly.
        /// </summary>
        private bool _directPermissionsEditable;

        /// <summary>
        /// Recomputed on every read from the owner form's current context, so it assumes OwnerForm
        /// is set.
        /// </summary>
        public TranslationProperty Caption => GetCaption();

        public GwInternalPermissionsViewModel(
            PermissionOwnersListViewModel permissionOwnersListViewModel,
            ForeignEditPermissionFieldViewModel foreignEditPermissionFieldViewModel,
            Func<AccessRight, PermissionOwnersListByRightViewModel> sectionByRightViewModelFactory,
            Func<ICoreDataObject, InternalPermissionEditSectionInvitedViewModel> sectionInvitedViewModelFactory,
            MoreRightsViewModel moreRightsViewModel,
            Func<ICoreDataObject, InternalPermissionInvitationResponseViewModel> respondToInvitationViewModelFactory,
            IAccessRightRepository accessRightRepository,
            IAppSpecificStrings appSpecificStrings)
        {
            _permissionOwnersListViewModel = permissionOwnersListViewModel;
            _foreignEditPermissionFieldViewModel = foreignEditPermissionFieldViewModel;
            _sectionByRightViewModelFactory = sectionByRightViewModelFactory;
            _sectionInvitedViewModelFactory = sectionInvitedViewModelFactory;
            _moreRightsViewModel = moreRightsViewModel;
            _respondToInvitationViewModelFactory = respondToInvitationViewModelFactory;
            _accessRightRepository = accessRightRepository;
            _appSpecificStrings = appSpecificStrings;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Mode is read once here, so a widget initialized in view mode never subscribes to
            // readonly or enabled changes.
            if (Mode == FormState.Edit)
            {
                ReadonlyAggregator.ValueChanged += OnReadonlyEnabledChanged;
                EnabledAggregator.ValueChanged += OnReadonlyEnabledChanged;
            }
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            // Without a primary context item that carries a non-null data object, no children are
            // added and the base load is skipped entirely.
            if (context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
            {
                var dataObject = contextItemWithDataObject.DataObject;
                if (dataObject != null)
                {
                    _directPermissionsEditable = dataObject.Permissions.Direct.Editable;

                    if (Mode == FormState.View)
                    {
                        if (_respondToInvitationViewModelFactory != null && contextItemWithDataObject.DataObject.Permissions.Direct.IsCurrentUserInvited)
                        {
                            AddChildWidget(_respondToInvitationViewModelFactory(dataObject));
                        }
                        if (_permissionOwnersListViewModel != null)
                        {
                            AddChildWidget(_permissionOwnersListViewModel);
                        }
                    }
                    else
                    {
                        // A missing form or parameter leaves this null, which later means every
                        // access right and the invite section are shown.
                        var permissionFormParameter = OwnerForm?.Parameters.GetParameter<PermissionsFormParameter>();

                        // Sections are added in the order the repository lists the permission
                        // rights.
                        foreach (var accessRight in _accessRightRepository.PermissionRights)
                        {
                            AddListByRightSection(accessRight, permissionFormParameter);
                        }

                        // This must run before the more-rights check below, because it may
                        // register the invited section and so change HasSections.
                        AddInvitedSection(dataObject, permissionFormParameter);

                        // The container is only added when at least one section was registered
                        // with it in the two steps above.
                        if (_moreRightsViewModel != null && _moreRightsViewModel.HasSections)
                        {
                            AddChildWidget(_moreRightsViewModel);
                        }
                    }

                    if (_foreignEditPermissionFieldViewModel != null)
                    {
                        // Added in both modes, with no widget definition and the owner form passed
                        // explicitly.
                        AddChildWidget(_foreignEditPermissionFieldViewModel, (IBaseWidgetDefinition)null, OwnerForm);
                    }

                    // Runs after all children are added, so the base class loads them in the same
                    // pass.
                    await base.LoadInitialAsync(context);

                    if (_permissionOwnersListViewModel != null)
                    {
                        // Set after the base load in both modes, even in edit mode where this list
                        // is not added as a child here.
                        _permissionOwnersListViewModel.Visibility = true;
                    }
                }
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            UpdateChildStates();
        }

        private void AddListByRightSection(AccessRight accessRight, PermissionsFormParameter permissionFormParameter)
        {
            if (_sectionByRightViewModelFactory == null)
            {
                return;
            }

            // A null visible list allows every right. For example, a list that holds only one
            // right makes every other right return here without a section.
            if (permissionFormParameter?.VisibleAccessRights != null && !permissionFormParameter.VisibleAccessRights.Contains(accessRight))
            {
                return;
            }

            // The section is always added as a child, but only rights the repository reports as
            // enabled are also registered with the more-rights container.
            var sectionViewModel = _sectionByRightViewModelFactory(accessRight);
            AddChildWidget(sectionViewModel);

            if (_accessRightRepository.IsEnabled(accessRight) && _moreRightsViewModel != null)
            {
                _moreRightsViewModel.Add(sectionViewModel);
            }
        }

        private void AddInvitedSection(ICoreDataObject coreDataObject, PermissionsFormParameter permissionFormParameter)
        {
            // The section needs both a factory and the object's direct permission to invite.
            if (_sectionInvitedViewModelFactory == null || !coreDataObject.Permissions.Direct.CanInvite)
            {
                return;
            }

            // A null parameter counts as visible; only an explicit false hides the section.
            if (permissionFormParameter != null && !permissionFormParameter.InviteSectionVisible)
            {
                return;
            }

            var invitedSection = _sectionInvitedViewModelFactory(coreDataObject);
            AddChildWidget(invitedSection);
            // Unlike the per-right sections, the invited section is registered with the
            // more-rights container without an enabled check.
            if (_moreRightsViewModel != null)
            {
                _moreRightsViewModel.Add(invitedSection);
            }
        }

        private TranslationProperty GetCaption()
        {
            if (OwnerForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
            {
                // Appointments use the participants caption; every other object type, or a context
                // without a primary data object, falls through to the app-specific caption.
                if (ObjectTypeNames.Appointment.Equals(contextItemWithDataObject.ObjectType?.Name))
                {
                    return DorvaLin.Core.Base.Resource.Strings.Strings.ParticipantsWidgetCaption;
                }
            }
            return _appSpecificStrings.PermissionOwnersWidgetCaption;
        }

        public void SetVisibilityCondition(Func<bool> visibilityFunc)
        {
            VisibilityAggregator.AddConditionFunc(visibilityFunc, false);
        }

        private void OnReadonlyEnabledChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            UpdateChildStates();
        }

        private void UpdateChildStates()
        {
            // Checks the owner form's mode rather than this widget's Mode, and does nothing when
            // there is no owner form.
            if (OwnerForm?.Mode == FormState.Edit)
            {
                if (_moreRightsViewModel != null)
                {
                    // A child is readonly when either this widget is readonly or direct
                    // permissions are not editable. For example, Readonly false with
                    // _directPermissionsEditable false gives true.
                    _moreRightsViewModel.Readonly = Readonly || !_directPermissionsEditable;
                }

                if (_permissionOwnersListViewModel != null)
                {
                    _permissionOwnersListViewModel.Readonly = Readonly || !_directPermissionsEditable;
                }

                if (_foreignEditPermissionFieldViewModel != null)
                {
                    // The foreign edit field follows only this widget's Readonly flag, not the
                    // direct-permission editability.
                    _foreignEditPermissionFieldViewModel.Readonly = Readonly;
                }

                // Disabled is copied unchanged to each of the three children that is present.
                if (_moreRightsViewModel != null)
                {
                    _moreRightsViewModel.Disabled = Disabled;
                }

                if (_permissionOwnersListViewModel != null)
                {
                    _permissionOwnersListViewModel.Disabled = Disabled;
                }

                if (_foreignEditPermissionFieldViewModel != null)
                {
                    _foreignEditPermissionFieldViewModel.Disabled = Disabled;
                }
            }
        }

        public override void OnUnload()
        {
            // Both handlers are detached whatever the mode, matching the two subscriptions made in
            // Initialize for edit mode.
            ReadonlyAggregator.ValueChanged -= OnReadonlyEnabledChanged;
            EnabledAggregator.ValueChanged -= OnReadonlyEnabledChanged;

            base.OnUnload();
        }
    }
}
