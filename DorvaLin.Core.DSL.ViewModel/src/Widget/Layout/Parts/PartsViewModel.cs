/*
 * Hosts an optional fixed-content widget plus a set of parts and shows one selected part at a
 * time. Parts come from direct PartViewModel children and from PartViewModel contributions of
 * extension-point children, each wrapped in a part holder by SetChildren and InitializeParts.
 * ApplyContext sets the loaded flag, applies context to everything, computes the visible part list
 * with its selection and only then subscribes to part visibility changes. Selecting a part swaps
 * the displayed part and, once loaded, loads the part's content on demand under the form's
 * progress tracker. The widget's own visibility is a condition registered in Initialize and
 * re-evaluated whenever fixed content or the part list changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Collection;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Framework.Widget.Extensions;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts
{
    public partial class PartsViewModel : WidgetViewModel<IPartsDefinition>, IChildOwnerWidgetViewModel, IAutoCreateChildrenWidgetViewModel,
        IFixedContentOwnerRootWidgetViewModel, ILayoutableContainerViewModel, IRootAwareWidgetViewModel, IConditionalScrollingWidgetViewModel
    {
        #region Nested type: PartSelectorItem

        /// <summary>
        /// Adapts a part to the selector popup's item shape; only Part and Name carry data, while
        /// Id, Icon and Color are never assigned here.
        /// </summary>
        private class PartSelectorItem : ISelectorItem
        {
            public PartSelectorItem(PartViewModel part)
            {
                Part = part;
            }

            public PartViewModel Part { get; }
            public string Id { get; }
            public string Name => Part.Caption;
            public ICrossImage Icon { get; }
            public Color Color { get; }
        }

        #endregion

        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private IConditionToken _visibilityConditionToken;
        /// <summary>
        /// These three start as empty arrays so enumeration works before SetChildren and again
        /// after OnUnload resets them.
        /// </summary>
        private IReadOnlyCollection<IExtensionPointViewModel> _partExtensionPoints = Array.Empty<IExtensionPointViewModel>();
        private IReadOnlyCollection<IPartHolder> _partHolders = Array.Empty<IPartHolder>();
        /// <summary>
        /// Holds only the visible parts, in holder order; UpdateVisibleParts replaces it as a
        /// whole.
        /// </summary>
        private IReadOnlyList<PartViewModel> _parts = Array.Empty<PartViewModel>();
        private WidgetViewModel _fixedContent;
        /// <summary>
        /// Can differ from the selected part while the selected part's content is still loading,
        /// during which it is null.
        /// </summary>
        private PartViewModel _displayedPart;
        private PartViewModel _selectedPart;
        /// <summary>
        /// Starts hidden and is first raised in InitializeParts, then recomputed from the visible
        /// parts.
        /// </summary>
        private CrossViewVisibility _partSelectorVisibility = CrossViewVisibility.Hidden;

        public PartsLayouter PartsLayouter { get; } = new PartsLayouter();
        private IDisposable _needsRootScrollerPropertyChain;
        /// <summary>
        /// Links the currently selected part's scroller need to the layouter; replaced on every
        /// selection and disposed in UninitializeLayout.
        /// </summary>
        private IDisposable _selectedPartNeedsScrollerPropertyChain;
        private bool _needsScroller = true;
        /// <summary>
        /// Set by ApplyContext; before that, selecting an unloaded part only marks its content for
        /// automatic loading instead of loading it here.
        /// </summary>
        private bool _loaded;

        public PartsViewModel(IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory)
        {
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
        }

        public override void Initialize()
        {
            // The token is kept so that changes to fixed content or parts can call Reevaluate;
            // before Initialize runs those calls are skipped by the null checks.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible, false);
        }

        /// <summary>
        /// Returns true whenever fixed content exists and is visible, or when at least one visible
        /// part exists. Without either, the result follows the part selector, e.g. no fixed
        /// content, empty Parts and a Hidden selector gives false.
        /// </summary>
        private bool IsVisible()
        {
            if (FixedContent == null || !FixedContent.Visibility)
            {
                if (_parts == null || !_parts.Any())
                {
                    return PartSelectorVisibility != CrossViewVisibility.Hidden;
                }
            }
            return true;
        }

        /// <summary>
        /// Yields fixed content first, then the part of every holder, visible or not.
        /// </summary>
        public IEnumerable<WidgetViewModel> Children
        {
            get
            {
                if (FixedContent != null)
                {
                    yield return FixedContent;
                }
                foreach (IPartHolder partHolder in _partHolders)
                {
                    yield return partHolder.Part;
                }
            }
        }
        /// <summary>
        /// Acts only once: it returns if fixed content or holders already exist, and also on an
        /// empty child list.
        /// </summary>
        public void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels)
        {
            if (_fixedContent != null || _partHolders.Any() || !childWidgetViewModels.Any())
            {
                return;
            }

            // automatically check if first child is a special definition and initialize FixedContent
            if (Definition.FixedPositionContent != null && childWidgetViewModels[0].BaseDefinition == Definition.FixedPositionContent)
            {
                FixedContent = childWidgetViewModels[0];
            }
            // The whole list, including any fixed-content child, is passed on; InitializeParts
            // only picks up PartViewModel and extension-point children.
            InitializeParts(childWidgetViewModels);
        }

        public WidgetViewModel FixedContent
        {
            get { return _fixedContent; }
            // Moves the visibility subscription from the old to the new widget, so only the
            // current fixed content triggers re-evaluation of the widget's visibility.
            set
            {
                if (_fixedContent != null)
                {
                    _fixedContent.VisibilityChanged -= OnFixedContentVisibilityChanged;
                }
                _fixedContent = value;
                if (_fixedContent != null)
                {
                    _fixedContent.VisibilityChanged += OnFixedContentVisibilityChanged;
                }
                OnPropertyChanged(nameof(FixedContent));
            }
        }

        private void OnFixedContentVisibilityChanged(object sender, VisibilityChangedArgs args)
        {
            _visibilityConditionToken?.Reevaluate();
        }

        internal IEnumerable<IPartHolder> PartHolders => _partHolders;

        public IReadOnlyList<PartViewModel> Parts
        {
            get { return _parts; }
            private set
            {
                _parts = value;
                OnPropertyChanged(nameof(Parts));
            }
        }

        public PartViewModel DisplayedPart
        {
            get { return _displayedPart; }
            // Skips a null-to-null assignment, but setting the same non-null part again still
            // raises the change notification.
            private set
            {
                if (value == null && _displayedPart == null)
                {
                    return;
                }
                _displayedPart = value;
                OnPropertyChanged(nameof(DisplayedPart));
            }
        }

        public PartViewModel SelectedPart
        {
            get { return _selectedPart; }
            // Same null-to-null rule as DisplayedPart.
            private set
            {
                if (value == null && _selectedPart == null)
                {
                    return;
                }
                _selectedPart = value;
                OnPropertyChanged(nameof(SelectedPart));
            }
        }

        /// <summary>
        /// Creates a new command on every read.
        /// </summary>
        public IAsyncCommand<PartViewModel> SelectPartCommand => new AsyncCommand<PartViewModel>(SelectPartAsync);

        /// <summary>
        /// Builds holders in child order and prepares each part's layout before adding it. The two
        /// type checks are independent, so a child matching both is handled by both branches.
        /// </summary>
        private void InitializeParts(IEnumerable<WidgetViewModel> children)
        {
            var partExtensionPoints = new List<IExtensionPointViewModel>();
            var partHolders = new List<IPartHolder>();

            void AddPartHolder(IPartHolder partHolder)
            {
                InitializePartLayout(partHolder.Part);
                partHolders.Add(partHolder);
            }

            foreach (WidgetViewModel child in children)
            {
                // ReSharper disable once MergeSequentialChecks
                if (child is PartViewModel partViewModel)
                {
                    AddPartHolder(new DirectPartHolder(OwnerForm, partViewModel));
                }
                if (child is IExtensionPointViewModel extensionPointViewModel)
                {
                    partExtensionPoints.Add(extensionPointViewModel);

                    foreach (IExtensionContribution contribution in extensionPointViewModel.Contributions)
                    {
                        if (contribution.Widget is PartViewModel partView)
                        {
                            AddPartHolder(new ExtensionPartHolder(contribution, partView));
                        }
                    }
                }
            }

            // Raises the selector early when any part is already visible; the exact value is
            // recomputed later by UpdateVisibleParts once Parts is filled. The fields are assigned
            // only after this, once the lists are complete.
            if (partHolders.Any(partHolder => partHolder.Part.Visibility))
            {
                PartSelectorVisibility = CrossViewVisibility.Visible;
                _visibilityConditionToken?.Reevaluate();
            }

            _partExtensionPoints = partExtensionPoints;
            _partHolders = partHolders;
        }

        private void OnPartVisibilityChanged(object sender, VisibilityChangedArgs args)
        {
            UpdateVisibleParts();
        }

        private void UpdateVisibleParts()
        {
            // Compares by reference and returns early when the visible sequence is unchanged, so
            // no notification or reselection happens. Example: A, B, C visible with B selected; B
            // hides, so Parts becomes [A, C] and A is selected. If every part hides, null is
            // selected.
            PartViewModel[] visibleParts = _partHolders
                .Where(partHolder => partHolder.Part.Visibility)
                .Select(partHolders => partHolders.Part)
                .ToArray();

            if (Parts.SequenceEqual(visibleParts, VelreRa.Collection.ReferenceEqualityComparer.Default))
            {
                return;
            }

            Parts = visibleParts;
            UpdatePartSelectorVisibility();

            if (SelectedPart == null || !Parts.Contains(SelectedPart))
            {
                SelectPart(Parts.FirstOrDefault());
            }

            _visibilityConditionToken?.Reevaluate();
        }

        private void SelectPart(PartViewModel partViewModel)
        {
            // Runs the selection without awaiting it; callers continue before any content load
            // finishes.
            SelectPartAsync(partViewModel).Forget();
        }

        /// <summary>
        /// Returns early when the part is already selected. Layout is switched before SelectedPart
        /// changes, and the previous displayed part is told it is hidden and cleared. A null or
        /// already loaded part is displayed at once. Otherwise the holder's content is loaded under
        /// the progress tracker; if another part was selected meanwhile, this call returns and
        /// leaves display to the newer selection. Apply-context is started before the part is
        /// displayed and awaited afterwards. If no holder matches, nothing is displayed.
        /// </summary>
        private async Task SelectPartAsync(PartViewModel partViewModel)
        {
            if (SelectedPart == partViewModel)
            {
                return;
            }

            UpdateLayoutForPart(partViewModel);
            SelectedPart = partViewModel;

            DisplayedPart?.OnHidden();
            DisplayedPart = null;

            if (partViewModel == null || partViewModel.Loaded)
            {
                DisplayedPart = partViewModel;
                partViewModel?.OnShownAgain();
                return;
            }

            // Before ApplyContext the part is displayed right away and its content is loaded by
            // the normal initial load instead.
            if (!_loaded)
            {
                partViewModel.MarkContentToLoadAutomatically();
                DisplayedPart = partViewModel;
                return;
            }

            OwnerForm?.ProgressTracker.Start();
            try
            {
                IPartHolder partHolder = _partHolders.FirstOrDefault(holder => holder.Part == partViewModel);

                if (partHolder != null)
                {
                    await partHolder.ContentLoadInitialAsync();
                    // Guards against an out-of-order finish when the user switches parts during
                    // the await.
                    if (SelectedPart != partViewModel)
                    {
                        return;
                    }

                    Task contentApplyContextTask = partHolder.ContentApplyContextAsync();
                    DisplayedPart = partViewModel;
                    await contentApplyContextTask;
                }
            }
            finally
            {
                // Runs on every path after Start, including the early return and exceptions.
                OwnerForm?.ProgressTracker.Finish();
            }
        }

        public CrossViewVisibility PartSelectorVisibility
        {
            get { return _partSelectorVisibility; }
            private set
            {
                _partSelectorVisibility = value;
                OnPropertyChanged(nameof(PartSelectorVisibility));
            }
        }

        /// <summary>
        /// Creates a new command on every read.
        /// </summary>
        public ICommand OpenPartSelectorCommand => new SimpleCommand(OpenPartSelector);

        /// <summary>
        /// Lists the visible parts in a selector popup; choosing one closes the popup and selects it.
        /// </summary>
        private void OpenPartSelector()
        {
            PopupViewModel popup = null;
            // Items are a snapshot of the visible parts at the time the popup opens.
            PartSelectorItem[] items = Parts.Select(part => new PartSelectorItem(part)).ToArray();
            var selector = new SelectorViewModel(
                new SimpleCommand<PartSelectorItem>(item =>
                {
                    // The popup variable is captured by the callback and assigned only after the
                    // selector is built, hence the null check.
                    popup?.Close();
                    SelectPart(item.Part);
                }),
                items,
                items.FirstOrDefault(item => item.Part == SelectedPart));

            popup = _popupViewModelFactory.CreateFromWidget(selector, null, null, Array.Empty<Framework.Layout.Popup.Button.DialogPopupButton>());
            _windowManager.ShowPopup(popup);
        }

        private void UpdatePartSelectorVisibility()
        {
            PartSelectorVisibility = GetPartSelectorVisibility();
        }

        /// <summary>
        /// Two or more visible parts always show the selector and none always hides it; with
        /// exactly one, the definition's mode decides, and unknown modes fall back to Hidden.
        /// </summary>
        private CrossViewVisibility GetPartSelectorVisibility()
        {
            if (Parts.Count < 1)
            {
                return CrossViewVisibility.Hidden;
            }
            if (Parts.Count > 1)
            {
                return CrossViewVisibility.Visible;
            }
            switch (Definition.PartsVisibilityMode)
            {
                case PartsVisibilityMode.Always:
                    return CrossViewVisibility.Visible;
                case PartsVisibilityMode.Collapsed:
                    return CrossViewVisibility.Collapsed;
                case PartsVisibilityMode.Hidden:
                    return CrossViewVisibility.Hidden;
                default:
                    return CrossViewVisibility.Hidden;
            }
        }

        public ILayouter Layouter => PartsLayouter;

        public bool NeedsScroller
        {
            get { return _needsScroller; }
            private set
            {
                _needsScroller = value;
                OnPropertyChanged(nameof(NeedsScroller));
            }
        }

        public void OnAssignedAsRoot()
        {
            PartsLayouter.MarkAsRootLayout(OwnerForm);
        }

        /// <summary>
        /// Turns on the layouter's conditional scroller and links this widget's NeedsScroller to
        /// the layouter's; the returned link is kept so UninitializeLayout can dispose it.
        /// </summary>
        public void OnAttachedToScrollingCapableParent()
        {
            PartsLayouter.EnableConditionalScroller();

            _needsRootScrollerPropertyChain = PropertyChain.Create(PropertyChainDirection.RightToLeft, PropertyChainInitialUpdate.RightToLeft,
                () => NeedsScroller == Layouter.NeedsScroller);
        }

        /// <summary>
        /// Called from InitializeParts for every part, visible or not.
        /// </summary>
        private void InitializePartLayout(PartViewModel partViewModel)
        {
            partViewModel.OnAttachedToScrollingCapableParent();
        }

        /// <summary>
        /// Drops the previous part's link first, so only the selected part is linked; a null part
        /// leaves no link.
        /// </summary>
        private void UpdateLayoutForPart(PartViewModel partViewModel)
        {
            _selectedPartNeedsScrollerPropertyChain?.Dispose();
            _selectedPartNeedsScrollerPropertyChain = null;

            if (partViewModel == null)
            {
                return;
            }

            _selectedPartNeedsScrollerPropertyChain = PropertyChain.Create(PropertyChainDirection.RightToLeft, PropertyChainInitialUpdate.RightToLeft,
                () => PartsLayouter.CurrentPartNeedsScroller == partViewModel.NeedsScroller);
        }

        /// <summary>
        /// Ends both scroller links and unloads the layouter.
        /// </summary>
        private void UninitializeLayout()
        {
            _needsRootScrollerPropertyChain?.Dispose();
            _selectedPartNeedsScrollerPropertyChain?.Dispose();
            PartsLayouter.OnUnload();
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            // Fixed content is loaded and awaited first; the holders then load concurrently.
            await base.LoadInitialAsync(context);
            if (FixedContent != null)
            {
                await FixedContent.LoadInitialAsync(context);
            }
            await Task.WhenAll(_partHolders.Select(partHolder => partHolder.LoadInitialAsync()));
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // Set before any work so that selections made while context is applied take the
            // on-demand content load path.
            _loaded = true;

            var tasks = new List<Task>();
            tasks.AddRange(_partHolders.Select(partHolder => partHolder.ApplyContext()));
            if (FixedContent != null)
            {
                // Inserted at index 0, but its call runs after all holder calls have already
                // started.
                tasks.Insert(0, FixedContent.ApplyContext(context));
            }

            // The first pass sets the initial part list and selection; the second catches
            // visibility changes made while context was applied, because the change handlers are
            // attached only after it.
            UpdateVisibleParts();
            await Task.WhenAll(tasks);
            UpdateVisibleParts();

            foreach (IPartHolder partHolder in _partHolders)
            {
                partHolder.Part.VisibilityChanged += OnPartVisibilityChanged;
            }
        }

        /// <summary>
        /// Forwarded to every part, including ones that are not visible.
        /// </summary>
        public override void ResetAfterClosingKeptForm()
        {
            base.ResetAfterClosingKeptForm();
            FixedContent?.ResetAfterClosingKeptForm();
            foreach (IPartHolder partHolder in _partHolders)
            {
                partHolder.Part.ResetAfterClosingKeptForm();
            }
        }

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            FixedContent?.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            foreach (IPartHolder partHolder in _partHolders)
            {
                partHolder.Part.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        /// <summary>
        /// Only the displayed part is notified; other parts are not shown and get their notice when
        /// they are selected.
        /// </summary>
        public override void OnHidden()
        {
            base.OnHidden();
            FixedContent?.OnHidden();
            DisplayedPart?.OnHidden();
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();
            FixedContent?.OnShownAgain();
            DisplayedPart?.OnShownAgain();
        }

        /// <summary>
        /// Forwarded to fixed content and every part, visible or not.
        /// </summary>
        public override void OnBeforeReload()
        {
            base.OnBeforeReload();
            FixedContent?.OnBeforeReload();
            foreach (IPartHolder partHolder in _partHolders)
            {
                partHolder.Part.OnBeforeReload();
            }
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();
            if (FixedContent != null)
            {
                await FixedContent.ReloadAsync();
            }
            // Fixed content is reloaded and awaited before the holders reload concurrently.
            await Task.WhenAll(_partHolders.Select(partHolder => partHolder.ReloadAsync()));
        }

        public override void OnUnload()
        {
            // Cleared first so visibility events raised during teardown no longer re-evaluate the
            // widget's visibility.
            _visibilityConditionToken = null;
            UninitializeLayout();
            if (_fixedContent != null)
            {
                _fixedContent.VisibilityChanged -= OnFixedContentVisibilityChanged;
                _fixedContent.OnUnload();
                _fixedContent = null;
            }
            // Cleared directly, so no DisplayedPart change notification is raised.
            _displayedPart = null;
            foreach (IExtensionPointViewModel extensionPointViewModel in _partExtensionPoints)
            {
                extensionPointViewModel.OnUnload();
            }
            _partExtensionPoints = Array.Empty<IExtensionPointViewModel>();
            foreach (IPartHolder partHolder in _partHolders)
            {
                // Unsubscribes before unloading each holder so a late visibility change does not
                // reach UpdateVisibleParts.
                partHolder.Part.VisibilityChanged -= OnPartVisibilityChanged;
                partHolder.OnUnload();
            }
            _partHolders = Array.Empty<IPartHolder>();
            // The base unload runs last, after all children are released.
            base.OnUnload();
        }
    }
}
