/*
 * Builds the permission widgets for a data object's form: internal sharing, external permissions,
 * or both. The constructor stores its injected services and builds one set of permission helpers
 * (decision, item factory, conflict checker, validators, selector config and item factories),
 * which every widget made by this instance reuses. The public Create checks the object at once,
 * then a lazy iterator picks which widgets to yield from the external-permission flags. The
 * internal widget receives factory delegates so its per-right lists, invited sections, invitation
 * responses and participant selectors are built on demand, while the external list is wrapped in a
 * captioned group.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Group;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Permission;
using LorleRix.Backend.Services.Querying.SqlBuilder;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class GwPermissionWidgetViewModelFactory : IPermissionWidgetViewModelFactory
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IImageProviders _imageProviders;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly ISession _session;
        private readonly IAccessRightRepository _accessRightRepository;
        private readonly IFeatureSet _featureSet;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IBackend _backend;
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly ITimerFactory _timerFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// These helpers are built in the constructor rather than injected, so every widget created
        /// by this factory instance shares the same objects.
        /// </summary>
        private readonly IInternalPermissionItemViewModelFactory _internalPermissionItemViewModelFactory;
        private readonly IPermissionDecision _permissionDecision;
        private readonly IPermissionItemFactory _permissionItemFactory;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        private readonly IPermissionValidator _permissionValidator;
        private readonly PermissionSelectorItemFactory _permissionSelectorItemFactory;
        private readonly IParticipantSelectorConfig _participantSelectorConfig;
        private readonly IPermissionSelectorValidator _permissionSelectorValidator;

        /// <summary>
        /// Several parameters (navigationService, navigationDecisionService, serverFeatureSet,
        /// generalExceptionHandler, navigationHelper, backendPermissionHandler) are not kept in
        /// fields; they are only handed to the helpers built at the end.
        /// </summary>
        public GwPermissionWidgetViewModelFactory(IMainThreadDispatcher mainThreadDispatcher, IPermissionOwnerRepository permissionOwnerRepository, ICrossDispatcher crossDispatcher, IDelayedExecutorFactory delayedExecutorFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPopupViewModelFactory popupViewModelFactory, IValueFormatterService valueFormatterService, IDeviceInfoProvider deviceInfoProvider, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory, ISession session, IAccessRightRepository accessRightRepository, IFeatureSet featureSet, IAppSpecificStrings appSpecificStrings, ICrossControlFactory crossControlFactory, IBackend backend, ISqlQueryBuilderFactory sqlQueryBuilderFactory, INavigationService navigationService, INavigationDecisionService navigationDecisionService, IServerFeatureSet serverFeatureSet, ICustomPopupFactory customPopupFactory, ITimerFactory timerFactory, IDataObjectRepository dataObjectRepository, IGeneralExceptionHandler generalExceptionHandler, INavigationHelper navigationHelper, IBackendPermissionHandler backendPermissionHandler)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionOwnerRepository = permissionOwnerRepository;
            _crossDispatcher = crossDispatcher;
            _delayedExecutorFactory = delayedExecutorFactory;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _popupViewModelFactory = popupViewModelFactory;
            _valueFormatterService = valueFormatterService;
            _deviceInfoProvider = deviceInfoProvider;
            _imageProviders = imageProviders;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _session = session;
            _accessRightRepository = accessRightRepository;
            _featureSet = featureSet;
            _appSpecificStrings = appSpecificStrings;
            _crossControlFactory = crossControlFactory;
            _backend = backend;
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            _customPopupFactory = customPopupFactory;
            _timerFactory = timerFactory;
            _dataObjectRepository = dataObjectRepository;

            // The decision object must come first: the item factory and validator below read the
            // _permissionDecision field, which would still be null if these lines were reordered.
            _permissionDecision = new GwPermissionDecision(backendPermissionHandler);
             _permissionItemFactory = new PermissionItemFactory(_coreDataObjectFactory, _permissionOwnerRepository, _permissionDecision, _imageProviders, navigationService, navigationDecisionService);
            _permissionConflictChecker = new PermissionConflictChecker(_backend, _mainThreadDispatcher, _objectTypeDefinitionRepository, _featureSet, serverFeatureSet, coreDataObjectFactory, _session);
            _permissionValidator = new GwPermissionValidator(_permissionDecision);
            _permissionSelectorItemFactory = new PermissionSelectorItemFactory(_imageProviders);
            _participantSelectorConfig = new GwParticipantSelectorConfig();
            _permissionSelectorValidator = new GwPermissionSelectorValidator();
            _internalPermissionItemViewModelFactory = new InternalPermissionItemViewModelFactory(_imageProviders, navigationDecisionService, navigationService, _objectTypeDefinitionRepository, dataObjectRepository, generalExceptionHandler, navigationHelper);
        }

        /// <summary>
        /// Because this method is not an iterator, its checks run at call time, while the widgets
        /// are built only when the result is enumerated. The null test comes first so
        /// ObjectTypeDefinition and Permissions are never read from a null object.
        /// </summary>
        public IEnumerable<WidgetViewModel> Create(ICoreDataObject coreDataObject, IFormViewModel ownerForm)
        {
            if (coreDataObject == null || !coreDataObject.ObjectTypeDefinition.IsUserSensitive || !coreDataObject.Permissions.Available)
            {
                return Enumerable.Empty<WidgetViewModel>();
            }

            // Replacement needs both flags; for example, Available false with
            // ReplacesDirectPermissions true still gives false, so only the internal widget is
            // yielded.
            var externalPermissionsReplaceDirectPermissions = coreDataObject.Permissions.External.Available && coreDataObject.Permissions.External.ReplacesDirectPermissions;

            // CreateExternalPermissionsWidget can return null in edit mode, and the sequence
            // passes through NotNull() before it is returned.
            return Create(coreDataObject, ownerForm, externalPermissionsReplaceDirectPermissions).NotNull();
        }

        /// <summary>
        /// Each enumeration runs this body again and builds new view models, so enumerating the
        /// result twice gives two separate sets. Order is internal widget first, then the external
        /// group: not replacing and external unavailable gives the internal widget only, not
        /// replacing and external available gives both, replacing gives the external group only.
        /// </summary>
        private IEnumerable<WidgetViewModel> Create(ICoreDataObject coreDataObject, IFormViewModel ownerForm, bool externalPermissionsReplaceDirectPermissions)
        {
            if (!externalPermissionsReplaceDirectPermissions)
            {
                yield return CreateInternalPermissionWidget();
            }

            if (coreDataObject.Permissions.External.Available)
            {
                yield return CreateExternalPermissionsWidget(coreDataObject, ownerForm, externalPermissionsReplaceDirectPermissions);
            }
        }

        /// <summary>
        /// One lambda maps an access right to a per-right owners list, two others map a data object
        /// to its invited section or invitation response, and CreateParticipantSelector is passed
        /// as a method group so each caller gets a new selector. All of them reuse the helper
        /// instances from the constructor.
        /// </summary>
        private WidgetViewModel CreateInternalPermissionWidget()
        {
            return new GwInternalPermissionsViewModel(new PermissionOwnersListViewModel(_mainThreadDispatcher, _permissionOwnerRepository, _permissionItemFactory, _crossDispatcher, _permissionConflictChecker, _delayedExecutorFactory, _radialMenuViewModelFactory, _windowManager, _coreDataObjectFactory, _objectTypeDefinitionRepository), CreateForeignEditPermissionField(), accessRight => new PermissionOwnersListByRightViewModel(_mainThreadDispatcher, _permissionOwnerRepository, _coreDataObjectFactory, _objectTypeDefinitionRepository, _windowManager, _session, _permissionValidator, _featureSet, _permissionDecision, _permissionItemFactory, _permissionConflictChecker, _delayedExecutorFactory, _radialMenuViewModelFactory, _customPopupFactory, accessRight, CreateParticipantSelector), coreDataObject => new InternalPermissionEditSectionInvitedViewModel(_internalPermissionItemViewModelFactory, CreateParticipantSelector, _permissionConflictChecker, _delayedExecutorFactory, _customPopupFactory, coreDataObject), new MoreRightsViewModel(), coreDataObject => new InternalPermissionInvitationResponseViewModel(_coreDataObjectFactory, _dataObjectRepository, _windowManager, coreDataObject), _accessRightRepository, _appSpecificStrings);
        }

        /// <summary>
        /// A form in Edit mode gets the edit list, or null when the external permissions are not
        /// editable. Any other case, including a null form, gets a read list whose owner-type
        /// filter depends on whether external permissions replace direct ones. The chosen list then
        /// goes into a group with the external-permissions caption.
        /// </summary>
        private WidgetViewModel CreateExternalPermissionsWidget(ICoreDataObject coreDataObject, IFormViewModel ownerForm, bool externalPermissionsReplaceDirectPermissions)
        {
            WidgetViewModel externalPermissionsList;

            // The null check is evaluated first, so a missing form falls through to the read
            // branches instead of failing on Mode.
            if (ownerForm != null && ownerForm.Mode == FormState.Edit)
            {
                if (!coreDataObject.Permissions.External.Editable)
                {
                    return null;
                }

                externalPermissionsList = new ExternalPermissionListEditViewModel(_crossControlFactory, _windowManager, _popupViewModelFactory, _backend, _sqlQueryBuilderFactory, _delayedExecutorFactory, _mainThreadDispatcher, _deviceInfoProvider);
            }
            else if (externalPermissionsReplaceDirectPermissions)
            {
                // With no owner types given, the read list is not restricted to external owners,
                // showing every owner because these permissions stand in for direct ones.
                externalPermissionsList = new ExternalPermissionListReadViewModel(_session, null);
            }
            else
            {
                // When internal sharing is shown alongside, the read list is limited to the external
                // owners (addresses and e-mail addresses); users and resources are in the internal widget.
                externalPermissionsList = new ExternalPermissionListReadViewModel(_session, new[] { CoreExternalPermissionOwnerType.Address, CoreExternalPermissionOwnerType.EmailAddress });
            }

            // The list is constructed without a widget definition, so it is initialized here with
            // an empty BaseWidgetDefinition and the owner form before it joins the group.
            externalPermissionsList.Initialize(new BaseWidgetDefinition(), ownerForm);

            WidgetViewModel[] children;

            // In the replacing case the internal widget, which carries its own foreign-edit field,
            // is not yielded, so the field is added to this group instead. For example, replacing
            // in read mode gives children of the unfiltered read list and then the foreign-edit
            // field.
            if (externalPermissionsReplaceDirectPermissions)
            {
                var foreignEditPermissionField = CreateForeignEditPermissionField();
                foreignEditPermissionField.Initialize(new BaseWidgetDefinition(), ownerForm);
                children = new WidgetViewModel[] { externalPermissionsList, foreignEditPermissionField };
            }
            else
            {
                children = new WidgetViewModel[] { externalPermissionsList};
            }

            return CreateGroup(Strings.PermissionExternalGroupCaption, ownerForm, children);
        }

        /// <summary>
        /// Each call returns a new field, so the internal widget and the external group each hold
        /// their own instance.
        /// </summary>
        private ForeignEditPermissionFieldViewModel CreateForeignEditPermissionField()
        {
            return new ForeignEditPermissionFieldViewModel(_popupViewModelFactory, _windowManager, _valueFormatterService, _deviceInfoProvider, _mainThreadDispatcher, _objectTypeDefinitionRepository, _imageProviders, _scriptEvaluatorFactory, _session);
        }

        /// <summary>
        /// Passed on as a delegate, so every invocation yields a separate selector that still uses
        /// the shared conflict checker, validator and selector config.
        /// </summary>
        private ParticipantSelectorViewModel CreateParticipantSelector()
        {
            return new ParticipantSelectorViewModel(_mainThreadDispatcher, _permissionSelectorItemFactory, _permissionOwnerRepository, _session, _participantSelectorConfig, _permissionSelectorValidator, _delayedExecutorFactory, _crossDispatcher, _permissionConflictChecker, _timerFactory);
        }

        /// <summary>
        /// The group's definition sets only the caption; the group is initialized with the owner
        /// form before its children are assigned.
        /// </summary>
        private GroupViewModel CreateGroup(string caption, IFormViewModel ownerForm, params WidgetViewModel[] childWidgetViewModels)
        {
            var groupViewModel = new GroupViewModel(null);
            groupViewModel.Initialize(new GroupDefinition { Caption = caption}, ownerForm);
            groupViewModel.SetChildren(childWidgetViewModels);
            return groupViewModel;
        }

    }
}
