/*
 * Builds five action view models for the address that is the primary context item, and keeps the
 * widget's own visibility in step with them. Initialize registers IsVisible with
 * VisibilityAggregator and keeps the returned token. ApplyContext creates the actions and listens
 * to each one's Visibility, so any change re-evaluates that token. The Actions setter also
 * re-evaluates it, so the widget shows only while at least one action is visible. OnShownAgain
 * forwards to every action, and OnUnload disposes the listeners, drops the token and unloads the
 * layouter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    public class AddressActionsViewModel : WidgetViewModel<Model.Widget.Definition.Summary.IAddressActionsDefinition>, ILayoutableContainerViewModel
    {
        private readonly ISession _session;
        private readonly IBackendSession _backendSession;
        private readonly IFeatureSet _featureSet;
        private readonly IApplicationStates _applicationStates;
        private readonly IWindowManager _windowManager;
        private readonly ICustomFormNavigationFactory _customFormNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly IMessagingService _messagingService;
        private readonly IPhoneCallService _phoneCallService;
        private readonly ISystemServices _systemServices;
        private readonly IMapService _mapService;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDefinitionRepository _definitionRepository;

        /// <summary>
        /// Holds the disposables returned by PropertyListener.Create, one per subscribed action.
        /// The list is created on first registration and set back to null in OnUnload.
        /// </summary>
        private List<IDisposable> _actionVisibilityChangeHandlers;
        /// <summary>
        /// Set by Initialize and cleared by OnUnload, which is why every use is null-conditional.
        /// </summary>
        private IConditionToken _visibilityToken;
        private IReadOnlyCollection<AddressActionViewModel> _actions;

        public ILayouter Layouter { get; }

        public IReadOnlyCollection<AddressActionViewModel> Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                // Makes the widget's visibility follow the new set of actions. Before Initialize
                // or after OnUnload the token is null and this does nothing.
                _visibilityToken?.Reevaluate();
                OnPropertyChanged(nameof(Actions));
            }
        }

        public AddressActionsViewModel(
            ISession session, 
            IBackendSession backendSession, 
            IFeatureSet featureSet, 
            IApplicationStates applicationStates, 
            IWindowManager windowManager,
            ICustomFormNavigationFactory customFormNavigationFactory,
            INavigationService navigationService,
            IMessagingService messagingService,
            IPhoneCallService phoneCallService,
            ISystemServices systemServices,
            IMapService mapService,
            IPopupViewModelFactory popupViewModelFactory,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDefinitionRepository definitionRepository)
        {
            _session = session;
            _backendSession = backendSession;
            _featureSet = featureSet;
            _applicationStates = applicationStates;
            _windowManager = windowManager;
            _customFormNavigationFactory = customFormNavigationFactory;
            _navigationService = navigationService;
            _messagingService = messagingService;
            _phoneCallService = phoneCallService;
            _systemServices = systemServices;
            _mapService = mapService;
            _popupViewModelFactory = popupViewModelFactory;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _definitionRepository = definitionRepository;
            // Created once per instance and released in OnUnload.
            Layouter = new FixedHeightEqualWidthFlowLayouter(48) { Spacing = 0 };
        }

        public override void Initialize()
        {
            base.Initialize();
            // The token returned here is what later Actions assignments and action visibility
            // changes use to trigger a re-evaluation.
            _visibilityToken = VisibilityAggregator.AddConditionFunc(IsVisible, false);
        }

        private bool IsVisible()
        {
            // Comparing with true makes a null Actions (no address applied yet) count as hidden.
            // For example, five actions whose fields are all empty give false.
            return Actions?.Any(action => action.Visibility) == true;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // Only a primary item whose object type is named Address produces actions;
            // ObjectType?.Name also handles a missing type. Any other context leaves Actions
            // unchanged.
            if (context.TryGetPrimary(out IContextItemWithDataObject address) && address.ObjectType?.Name == ObjectTypeNames.Address)
            {
                // ToArray runs the lazy iterator once, so the instances subscribed below are the
                // same ones exposed through Actions. Enumerating CreateActions again would
                // construct new view models.
                Actions = CreateActions(address.DataObject).ToArray();
                foreach (AddressActionViewModel action in Actions)
                {
                    RegisterActionVisibilityChanged(action);
                }
            }
        }

        /// <summary>
        /// Yields the actions in a fixed order. Each one gets the same data object plus only the
        /// services it uses.
        /// </summary>
        private IEnumerable<AddressActionViewModel> CreateActions(ICoreDataObject coreDataObject)
        {
            yield return new AddressMailActionViewModel(_windowManager, _messagingService, _popupViewModelFactory,
                coreDataObject);
            yield return new AddressPhoneActionViewModel(_windowManager, _phoneCallService, _popupViewModelFactory,
                coreDataObject);
            yield return new AddressWebActionViewModel(_windowManager, _systemServices, _popupViewModelFactory,
                coreDataObject);
            yield return new AddressMapActionViewModel(_mapService, coreDataObject);
            yield return new AddressShowEbidInformationActionViewModel(OwnerForm, coreDataObject, _session,
                _backendSession, _customFormNavigationFactory, _navigationService, _applicationStates, _featureSet,
                _dateTimeInfoProvider, _definitionRepository);
        }

        private void RegisterActionVisibilityChanged(AddressActionViewModel action)
        {
            if (_actionVisibilityChangeHandlers == null)
            {
                _actionVisibilityChangeHandlers = new List<IDisposable>();
            }
            // The listener calls OnActionVisibilityChanged whenever the action reports a change to
            // Visibility. The returned disposable is kept so OnUnload can detach it.
            _actionVisibilityChangeHandlers.Add(PropertyListener.Create(action, vm => vm.Visibility, OnActionVisibilityChanged));
        }

        private void OnActionVisibilityChanged()
        {
            _visibilityToken?.Reevaluate();
        }

        /// <summary>
        /// Returns early when no address has been applied. Otherwise each action refreshes; the
        /// field-based ones re-raise Visibility, which through the listeners re-evaluates this
        /// widget.
        /// </summary>
        public override void OnShownAgain()
        {
            base.OnShownAgain();
            if (Actions == null)
            {
                return;
            }
            foreach (AddressActionViewModel action in Actions)
            {
                action.OnShownAgain();
            }
        }

        /// <summary>
        /// Disposes every listener and empties the list, then drops the token so later Actions
        /// assignments cannot reach it. base.OnUnload runs last.
        /// </summary>
        public override void OnUnload()
        {
            if (_actionVisibilityChangeHandlers != null)
            {
                foreach (IDisposable handler in _actionVisibilityChangeHandlers)
                {
                    handler.Dispose();
                }
                _actionVisibilityChangeHandlers.Clear();
                _actionVisibilityChangeHandlers = null;
            }
            _visibilityToken = null;
            Layouter.OnUnload();
            base.OnUnload();
        }
    }
}
