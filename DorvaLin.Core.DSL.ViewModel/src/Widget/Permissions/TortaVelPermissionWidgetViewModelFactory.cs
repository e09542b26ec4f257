/*
 * Creates the permission widgets for one data object. The constructor stores shared services and
 * builds the permission decision, item factory, conflict checker, validators, selector item
 * factory and selector config once. Every widget this factory produces shares those instances.
 * Some constructor arguments (the navigation services, backend, server feature set and backend
 * permission handler) are used only to build those collaborators and are not kept. Create yields
 * nothing for objects that are not user-sensitive or whose permissions are unavailable. For
 * appointments it yields a participants widget first, and it then always yields the permission
 * owners widget.
 */
using System.Collections.Generic;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelPermissionWidgetViewModelFactory : IPermissionWidgetViewModelFactory
    {
        /// <summary>
        /// Services kept so they can be passed on to the collaborators and to the widgets and
        /// selectors built in Create.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly ISession _session;
        private readonly IFeatureSet _featureSet;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IImageProviders _imageProviders;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly ITimerFactory _timerFactory;
        private readonly IPermissionDecision _permissionDecision;
        private readonly IPermissionItemFactory _permissionItemFactory;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        private readonly IPermissionValidator _permissionValidator;
        private readonly PermissionSelectorItemFactory _permissionSelectorItemFactory;
        private readonly IParticipantSelectorConfig _participantSelectorConfig;
        private readonly IPermissionSelectorValidator _permissionSelectorValidator;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        public TortaVelPermissionWidgetViewModelFactory(IMainThreadDispatcher mainThreadDispatcher,
            IPermissionOwnerRepository permissionOwnerRepository, ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager, ISession session, IFeatureSet featureSet,
            IDelayedExecutorFactory delayedExecutorFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory,
            ICrossDispatcher crossDispatcher, IValueFormatterService valueFormatterService,
            IDeviceInfoProvider deviceInfoProvider, IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory, IAppSpecificStrings appSpecificStrings,
            INavigationService navigationService, INavigationDecisionService navigationDecisionService,
            IBackend backend, IServerFeatureSet serverFeatureSet, ICustomPopupFactory customPopupFactory,
            ITimerFactory timerFactory, IBackendPermissionHandler backendPermissionHandler)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionOwnerRepository = permissionOwnerRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _session = session;
            _featureSet = featureSet;
            _delayedExecutorFactory = delayedExecutorFactory;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _crossDispatcher = crossDispatcher;
            _valueFormatterService = valueFormatterService;
            _deviceInfoProvider = deviceInfoProvider;
            _imageProviders = imageProviders;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _appSpecificStrings = appSpecificStrings;
            _customPopupFactory = customPopupFactory;
            _timerFactory = timerFactory;
            // The decision is built from the backend permission handler. The same instance goes to
            // the item factory, the validator and both widgets, so they all rely on one decision.
            _permissionDecision = new TortaVelPermissionDecision(backendPermissionHandler);
            // navigationService and navigationDecisionService are used only here.
            _permissionItemFactory = new PermissionItemFactory(_coreDataObjectFactory, _permissionOwnerRepository,
                _permissionDecision, _imageProviders, navigationService,
                navigationDecisionService);
            // backend and serverFeatureSet are used only for this conflict checker. The
            // participants widget, both kinds of list and every selector share it.
            _permissionConflictChecker = new PermissionConflictChecker(backend, _mainThreadDispatcher,
                _objectTypeDefinitionRepository, _featureSet, serverFeatureSet, coreDataObjectFactory, _session);
            // The validator reuses the shared decision and goes to the participants widget and the
            // per-right lists, not to the plain owners list.
            _permissionValidator = new TortaVelPermissionValidator(_permissionDecision, _session);
            _permissionSelectorItemFactory = new PermissionSelectorItemFactory(_imageProviders);
            // One selector config and one selector validator are shared by every participant and
            // owner selector this factory builds.
            _participantSelectorConfig = new TortaVelParticipantSelectorConfig();
            _permissionSelectorValidator = new TortaVelPermissionSelectorValidator();
        }

        /// <summary>
        /// Create is an iterator: nothing is built until the result is enumerated, and each
        /// enumeration builds fresh widgets.
        /// </summary>
        public IEnumerable<WidgetViewModel> Create(ICoreDataObject coreDataObject, IFormViewModel ownerForm)
        {
            // A null object makes the ?. expression null, which is not true, so enumeration ends
            // here; the Permissions check runs only for a non-null object. Example: a
            // user-sensitive type whose Permissions.Available is false yields an empty sequence.
            if (coreDataObject?.ObjectTypeDefinition.IsUserSensitive != true ||
                !coreDataObject.Permissions.Available)
            {
                yield break;
            }

            // Appointments get the participants widget before the owners widget; every other
            // qualifying type gets only the owners widget.
            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                // The last argument is a factory, so each call yields a new
                // ParticipantSelectorViewModel wired to the shared collaborators.
                yield return new TortaVelParticipantsViewModel(_mainThreadDispatcher, _permissionOwnerRepository,
                    _coreDataObjectFactory, _objectTypeDefinitionRepository, _windowManager, _session,
                    _permissionValidator,
                    _featureSet, _permissionDecision, _permissionItemFactory, _permissionConflictChecker,
                    _delayedExecutorFactory, _radialMenuViewModelFactory, _customPopupFactory,
                    () => new ParticipantSelectorViewModel(_mainThreadDispatcher, _permissionSelectorItemFactory,
                        _permissionOwnerRepository, _session, _participantSelectorConfig,
                        _permissionSelectorValidator, _delayedExecutorFactory, _crossDispatcher,
                        _permissionConflictChecker, _timerFactory));
            }

            // The owners widget receives a plain list, a per-right list factory, a new message
            // widget and a foreign edit field. The owners widget runs the lambda once for each
            // right it shows (full and read at most). Each resulting list gets its own owner
            // selector factory and has conflict checking turned off.
            yield return new TortaVelPermissionOwnersViewModel(new PermissionOwnersListViewModel(_mainThreadDispatcher,
                    _permissionOwnerRepository, _permissionItemFactory, _crossDispatcher,
                    _permissionConflictChecker,
                    _delayedExecutorFactory, _radialMenuViewModelFactory, _windowManager, _coreDataObjectFactory,
                    _objectTypeDefinitionRepository),
                accessRight => new PermissionOwnersListByRightViewModel(_mainThreadDispatcher,
                    _permissionOwnerRepository, _coreDataObjectFactory, _objectTypeDefinitionRepository,
                    _windowManager, _session,
                    _permissionValidator,
                    _featureSet, _permissionDecision, _permissionItemFactory, _permissionConflictChecker,
                    _delayedExecutorFactory, _radialMenuViewModelFactory, _customPopupFactory, accessRight,
                    () => new PermissionOwnerSelectorViewModel(_mainThreadDispatcher, _permissionSelectorItemFactory,
                        _permissionOwnerRepository, _session, _participantSelectorConfig,
                        _permissionSelectorValidator, _delayedExecutorFactory, _crossDispatcher,
                        _permissionConflictChecker, _timerFactory)
                ) {ConflictCheckingAllowed = false},
                new MessageViewModel(),
                new ForeignEditPermissionFieldViewModel(_popupViewModelFactory, _windowManager, _valueFormatterService,
                    _deviceInfoProvider, _mainThreadDispatcher, _objectTypeDefinitionRepository, _imageProviders,
                    _scriptEvaluatorFactory, _session),
                _appSpecificStrings,
                _permissionDecision);
        }
    }
}
