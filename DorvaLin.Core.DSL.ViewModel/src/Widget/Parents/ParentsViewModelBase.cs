/*
 * Base for parents widgets that show the primary-link parents of the context's data object through
 * a child parents list. Applying a context resolves the allowed parent types, loads the parents
 * into the list, and subscribes to the data object's ParentsChanged event so later changes are
 * redisplayed. Edits made in the list are written back through SetParentsAsync with that listener
 * suppressed, so the widget's own write does not trigger a redisplay. Visibility is a registered
 * condition that is re-evaluated after each context change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util.Event;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Parents;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public abstract class ParentsViewModelBase : CompositeWidgetViewModel<IPrimaryLinkedParentsListDefinition>
    {
        protected readonly IFeatureSet FeatureSet;
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        protected readonly IDeviceInfoProvider DeviceInfoProvider;

        private readonly ParentsListViewModelBase _parentsListViewModel;
        /// <summary>
        /// Refilled from the object type definition on each context; an empty set hides the widget.
        /// </summary>
        private readonly HashSet<ObjectTypeName> _parentTypes = new HashSet<ObjectTypeName>();

        private SuppressableEventListener<object, PrimaryLinkParentsChangedEventArgs> _primaryLinkChangeListener;
        private IConditionToken _visibilityConditionToken;
        protected IContextItemWithDataObject ContextItem;

        /// <summary>
        /// The widget is not hidden just because all its children are hidden; its visibility comes
        /// from the registered condition instead.
        /// </summary>
        protected override bool HideWhenAllChildrenAreHidden => false;

        protected ICorePrimaryLinkParents PrimaryLinkParents => _parentsListViewModel.PrimaryLinkParents;

        protected IEnumerable<ParentsListItemViewModelBase> Items => _parentsListViewModel?.Items ?? Enumerable.Empty<ParentsListItemViewModelBase>();

        public TranslationProperty Caption => Definition.Caption;
        public ICrossImage QuickEditImageViewModel { get; } = new CrossImage("blockaction_edit");

        public virtual bool IsQuickEditIconVisible => false;

        public virtual ICommand QuickEditIconCommand  => new SimpleCommand(() => { return;});

        protected ParentsViewModelBase(IFeatureSet featureSet, ParentsListViewModelBase parentsListViewModel,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDeviceInfoProvider deviceInfoProvider)
        {
            FeatureSet = featureSet;
            _parentsListViewModel = parentsListViewModel;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            DeviceInfoProvider = deviceInfoProvider;
        }

        public override void Initialize()
        {
            base.Initialize();
            AddChildWidget(_parentsListViewModel);
            // The condition is registered only here, and ApplyContext calls Reevaluate on this
            // token, so Initialize must run before ApplyContext.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisibleState);
        }

        protected virtual bool GetVisibleState()
        {
            return FeatureSet.PrimaryLinkWidget.IsAvailable &&
                   _parentTypes.Any() &&
                   ContextItem != null;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // An InvalidContextItemException from any step is swallowed; state set before the
            // throw remains, and the visibility re-evaluation is skipped.
            try
            {
                // A primary item that does not carry a data object leaves ContextItem null, which
                // hides the widget and skips loading.
                ContextItem = context.Primary as IContextItemWithDataObject;

                if (ContextItem != null)
                {
                    LoadParentTypeInformation();

                    if (ContextItem.DataObject != null)
                    {
                        await LoadParents();
                    }
                }

                // The old subscription is released before a new one is made, so events from a
                // previous data object no longer redisplay parents.
                _primaryLinkChangeListener?.Dispose();

                if (ContextItem?.DataObject != null)
                {
                    _primaryLinkChangeListener = new SuppressableEventListener<object, PrimaryLinkParentsChangedEventArgs>(ContextItem.DataObject.PrimaryLinks, "ParentsChanged", OnParentsChanged);
                }

                _visibilityConditionToken.Reevaluate();
            }
            catch (InvalidContextItemException)
            {
            }
        }

        private void LoadParentTypeInformation()
        {
            _parentTypes.Clear();
            // A null list of parent type names is treated as empty.
            _parentTypes.AddRange(ObjectTypeDefinitionRepository.ResolveByObjectType(ContextItem.ObjectType).PrimaryLinkParenTypeNames ?? Enumerable.Empty<ObjectTypeName>());
        }

        private async Task LoadParents()
        {
            DisplayParents(await ContextItem.DataObject.PrimaryLinks.GetParentsAsync());
        }

        private async Task SetParentsAsync(IMutableCorePrimaryLinkParents newParents)
        {
            // Suppressing the listener during the write keeps the resulting ParentsChanged event
            // from reinitializing the list that made the change.
            await _primaryLinkChangeListener.ExecuteSuppressedAsync
            (
                async () =>
                {
                    if (ContextItem?.DataObject != null)
                    {
                        await ContextItem.DataObject.PrimaryLinks.SetParentsAsync(newParents);
                    }
                }
            );
        }

        protected async Task Refresh()
        {
            await LoadParents();
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();
            await Refresh();
        }

        protected virtual void DisplayParents(ICorePrimaryLinkParents parents)
        {
            // SetParentsAsync is passed as the callback the list uses to write its changes back.
            _parentsListViewModel.InitializeParents(parents, SetParentsAsync);
        }

        private void OnParentsChanged(object sender, PrimaryLinkParentsChangedEventArgs eventArgs)
        {
            DisplayParents(eventArgs.NewParents);
        }

        public override void OnUnload()
        {
            // Releases the event subscription before the base unloads.
            _primaryLinkChangeListener?.Dispose();
            base.OnUnload();
        }
    }
}
