/*
 * View model for one role group of a grouped link list. It shows the linked objects whose link
 * definition matches its TargetRole, and passes selection and radial-menu requests on to the
 * delegates and services it was built with. UpdateItems filters the links and builds one item per
 * link. Each item gets remove and edit actions only when the role is editable and the source
 * object allows them. It then replaces the whole Items collection on the main thread. Visibility
 * depends on a condition that holds only while Items has entries, so it is reevaluated after every
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.LinkedData;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
    public sealed class LinkListByRoleViewModel : DorvaLin.Core.Framework.Widget.WidgetViewModel
    {
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IImageProviders _imageProviders;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly SummaryConfiguration _summaryConfiguration;
        /// <summary>
        /// Remove and edit delegates are handed to each item, or replaced by null when the item may
        /// not use them.
        /// </summary>
        private readonly Func<ICoreLink, Task> _removeLinkAction;
        private readonly Func<ICoreLink, Task> _editLinkTargetAction;
        private readonly Action<ICoreDataObject, IEnumerable<ICoreDataObject>, SummaryConfiguration> _navigateToItemAction;
        private readonly DorvaLin.Core.Framework.Condition.IConditionToken _visibilityConditionToken;
        /// <summary>
        /// Always swapped as a whole through the Items setter, never changed in place, so each
        /// update raises a single change notification.
        /// </summary>
        private ObservableCollection<LinkListItemViewModel> _items;

        public LinkListTargetRole TargetRole { get; }
        public string Caption => TargetRole.Caption;

        public ObservableCollection<LinkListItemViewModel> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand ItemSelected => new SimpleCommand<LinkListItemViewModel>(OnItemSelected)
        {
            RepeatedExecutionDelayMSecs = 200
        };

        public LinkListByRoleViewModel(
            IAvailabilitySet availabilitySet,
            IMainThreadDispatcher mainThreadDispatcher,
            IImageProviders imageProviders,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IWindowManager windowManager,
            SummaryConfiguration summaryConfiguration,
            Func<ICoreLink, Task> removeLinkAction,
            Func<ICoreLink, Task> editLinkTargetAction,
            Action<ICoreDataObject, IEnumerable<ICoreDataObject>, SummaryConfiguration> navigateToItemAction,
            LinkListTargetRole targetRole)
        {
            _availabilitySet = availabilitySet;
            _mainThreadDispatcher = mainThreadDispatcher;
            _imageProviders = imageProviders;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _summaryConfiguration = summaryConfiguration;
            _removeLinkAction = removeLinkAction;
            _editLinkTargetAction = editLinkTargetAction;
            _navigateToItemAction = navigateToItemAction;
            TargetRole = targetRole;

            // The token is kept so UpdateItems can reevaluate the condition. A null or empty Items
            // makes the widget invisible.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() => Items != null && Items.Any(), false);
        }

        public void UpdateItems(ICoreDataObject sourceCoreDataObject, IEnumerable<ILinkedCoreDataObject> linkedDataObjects)
        {
            // Select is lazy. The item view models are built only when the ObservableCollection
            // constructor enumerates the sequence, which happens inside the dispatched delegate on
            // the main thread.
            var linkListItemViewModels = GetLinkedDataObjects(linkedDataObjects).Select(linkedDataObject => CreateLinkListItemViewModel(sourceCoreDataObject, linkedDataObject));

            _mainThreadDispatcher.Invoke(
                () =>
                {
                    Items = new ObservableCollection<LinkListItemViewModel>(linkListItemViewModels);
                    // Must run after Items is set, because the condition reads the new collection.
                    _visibilityConditionToken?.Reevaluate();
                });
        }

        private IEnumerable<ILinkedCoreDataObject> GetLinkedDataObjects(IEnumerable<ILinkedCoreDataObject> linkedDataObjects)
        {
            // A null input yields an empty collection, which hides the widget instead of failing.
            if (linkedDataObjects == null)
            {
                return Enumerable.Empty<ILinkedCoreDataObject>();
            }
            
            // Keeps only links whose definition equals this group's LinkDefinition. Links of other
            // roles are left for the other groups.
            return linkedDataObjects.Where(linkedCoreDataObject => linkedCoreDataObject.Link.Definition == TargetRole.LinkDefinition);
        }

        private LinkListItemViewModel CreateLinkListItemViewModel(ICoreDataObject sourceCoreDataObject, ILinkedCoreDataObject linkedCoreDataObject)
        {
            // A null action tells the item it offers no remove.
            var removeLinkAction = TargetRole.Editable && sourceCoreDataObject.Links.CanRemoveLink(linkedCoreDataObject.Link) ? _removeLinkAction : null;
            // Editing needs an editable role, editing availability, and an editing child node for
            // this link. The out value only serves to test that the node exists.
            var editLinkTargetAction = TargetRole.Editable && _availabilitySet.DataObjectEditingAvailable && sourceCoreDataObject.Editing.Node.TryGetChild(linkedCoreDataObject.Link, out ICoreEditingChildNode unused) ? _editLinkTargetAction : null;
            // The last argument is true only when the owning form is in read mode. Without an
            // owner form it is false.
            return new LinkListItemViewModel(linkedCoreDataObject, _summaryConfiguration, removeLinkAction, editLinkTargetAction, _imageProviders, OwnerForm?.Mode == FormState.Read);
        }

        private void OnItemSelected(LinkListItemViewModel itemViewModel)
        {
            // A custom command takes precedence and skips navigation entirely.
            if (itemViewModel.CustomCommand != null)
            {
                itemViewModel.CustomCommand.Execute(null);
                return;
            }

            var selectedItem = itemViewModel.Object;
            // Passes every current item's object, in order, as the list to navigate within.
            var itemList = Items.Select(item => item.Object);
            _navigateToItemAction(selectedItem, itemList, _summaryConfiguration);
        }

        /// <summary>
        /// Like ItemSelected, each read creates a new command.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand => new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            // Does nothing for a null parameter or when no item view model can be taken from it.
            if (parameter != null && parameter.TryGetItem(out LinkListItemViewModel itemViewModel))
            {
                await _radialMenuViewModelFactory.ShowForMassDataListItemAsync(_windowManager, OwnerForm, this, itemViewModel, parameter);
            }
        }
    }
}
