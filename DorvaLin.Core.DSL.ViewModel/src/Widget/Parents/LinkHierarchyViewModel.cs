/*
 * Shows a list of parent objects whose hierarchy is picked by the link attribute of an
 * ILinkHierarchyDefinition, filling in the hooks of ParentsListViewModelBase. The definition
 * supplies the hierarchy id, caption and editability, and indentation is switched on. For quick
 * editing, the definition and the widget are each cloned: the definition keeps only the link
 * attribute, and the widget gets the same injected services.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Parents;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class LinkHierarchyViewModel : ParentsListViewModelBase
    {
        /// <summary>
        /// The `as` cast gives null when BaseDefinition is missing or of another type, so each
        /// property below uses null-conditional access and falls back instead of throwing.
        /// </summary>
        private ILinkHierarchyDefinition Definition => BaseDefinition as ILinkHierarchyDefinition;

        /// <summary>
        /// The link attribute names the hierarchy; it is null when there is no matching definition.
        /// </summary>
        protected override string HierarchyId => Definition?.LinkAttribute;

        protected override bool IndentingEnabled => true;

        /// <summary>
        /// A missing definition or a null caption both yield an empty string, never null.
        /// </summary>
        protected override string DefinitionCaption => Definition?.Caption ?? string.Empty;

        /// <summary>
        /// Editing is off unless a matching definition says otherwise.
        /// </summary>
        protected override bool DefinitionEditable => Definition?.Editable ?? false;

        public LinkHierarchyViewModel(IDeviceInfoProvider deviceInfoProvider, IParentsHierarchyAccessorFactory parentsHierarchyAccessorFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IDataObjectRepository dataObjectRepository, INavigationHelper navigationHelper, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IParentSearchNavigationFactory parentSearchNavigationFactory, INavigationService navigationService, IContextFactory contextFactory, IContextItemFactory contextItemFactory, IPopupViewModelFactory popupViewModelFactory, IFeatureSet featureSet, IMainThreadDispatcher mainThreadDispatcher)
            : base(deviceInfoProvider, parentsHierarchyAccessorFactory, objectTypeDefinitionRepository, imageProviders, dataObjectRepository, navigationHelper, radialMenuViewModelFactory, windowManager, coreDataObjectFactory, parentSearchNavigationFactory, navigationService, contextFactory, contextItemFactory, popupViewModelFactory, featureSet, mainThreadDispatcher)
        {
        }

        protected override LorleRix.DomainEntity.Query.Query GetParentSearchQuery(ICoreHierarchicalParentDefinition parentDefinition)
        {
            return null;
        }

        /// <summary>
        /// Only LinkAttribute is carried over, read through HierarchyId, so it is null when the
        /// current definition is missing; caption and Editable keep whatever the new object starts
        /// with.
        /// </summary>
        protected override IBaseWidgetDefinition CloneDefinitionForQuickEditing()
        {
            return new LinkHierarchyDefinition
            {
                LinkAttribute = this.HierarchyId
            };
        }

        /// <summary>
        /// The new instance gets the same services in the same constructor order; nothing else,
        /// such as the definition, is passed on here.
        /// </summary>
        protected override ParentsListViewModelBase CloneWidgetForQuickEditing()
        {
            return new LinkHierarchyViewModel(
                this.DeviceInfoProvider,
                this.ParentsHierarchyAccessorFactory,
                this.ObjectTypeDefinitionRepository,
                this.ImageProviders,
                this.DataObjectRepository,
                this.NavigationHelper,
                this.RadialMenuViewModelFactory,
                this.WindowManager,
                this.CoreDataObjectFactory,
                this.ParentSearchNavigationFactory,
                this.NavigationService,
                this.ContextFactory,
                this.ContextItemFactory,
                this.PopupViewModelFactory,
                this.FeatureSet,
                this.MainThreadDispatcher);
        }
    }
}
