/*
 * Base for layout strategies that position a container's child views: derived classes implement
 * Measure and Layout and use the helpers here to find and filter children. SetContents installs a
 * container and its children and replaces the listeners on the requested size of resizable child
 * widgets. A change to any of those sizes, or to a child's visibility, asks the container to lay
 * out again. Padding comes from the form's state definition once the layouter is marked as root,
 * unless an explicit value has been set. OnUnload clears the container and disposes the listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.Framework.Widget.Container.Layouter
{
    public abstract class LayouterBase :
        BaseViewModel,
        ILayouter
    {
        public double Spacing { get; set; } = Dimensions.FormStandardInsideSpace;

        private double _basePadding;
        private double? _overridePadding;

        /// <summary>
        /// Once a value has been set it always wins; otherwise the base padding applies, which is 0
        /// until MarkAsRootLayout sets it. There is no way to clear the explicit value again.
        /// </summary>
        public double Padding
        {
            get => _overridePadding == null ? _basePadding : _overridePadding.Value;
            set => _overridePadding = value;
        }

        /// <summary>
        /// All four sides share one value, so each total is twice Padding; for example, Padding 8
        /// gives 16.
        /// </summary>
        protected double LeftPadding => Padding;
        protected double RightPadding => Padding;
        protected double TopPadding => Padding;
        protected double BottomPadding => Padding;
        protected double TotalHorizontalPadding => LeftPadding + RightPadding;
        protected double TotalVerticalPadding => TopPadding + BottomPadding;

        protected ILayoutableContainerView Container { get; private set; }
        protected ICrossView[] Children { get; private set; } = Array.Empty<ICrossView>();

        public bool LayoutDependsOnVisibleSize { get; protected set; }
        public bool StretchesNonFillerViews { get; protected set; }

        /// <summary>
        /// False until EnableConditionalScroller is called; this class only stores it for derived
        /// layouters to consult.
        /// </summary>
        protected bool CanRequestScroller { get; private set; }

        /// <summary>
        /// Starts true, and a property change is raised only when the value really changes.
        /// </summary>
        public bool NeedsScroller
        {
            get => _needsScroller;
            protected set
            {
                if (_needsScroller == value)
                {
                    return;
                }

                _needsScroller = value;
                OnPropertyChanged();
            }
        }

        public bool IsRootLayout { get; private set; }

        public void MarkAsRootLayout(IFormViewModel formViewModel)
        {
            IsRootLayout = true;

            // Looks up the state definition for the form's current mode. A missing form,
            // definition, state map or entry falls back to default padding. Default padding
            // becomes the form margin and any other padding value becomes 0.
            var padding = formViewModel?.Definition?.States != null &&
                          formViewModel.Definition.States.TryGetValue(formViewModel.Mode, out var stateDefinition)
                ? stateDefinition.Padding
                : DSL.Model.Form.FormPadding.Default;
            _basePadding = padding == DSL.Model.Form.FormPadding.Default ? Dimensions.FormMargin : 0.0;
        }

        public void EnableConditionalScroller()
        {
            CanRequestScroller = true;
        }

        private bool _needsScroller = true;

        public void SetContents<TViewType>(ILayoutableContainerView containerView, IEnumerable<ICrossView<TViewType>> children)
        {
            // Compared before the assignment: only a container that already held this layouter
            // gets an immediate layout request from here, and a new container gets none.
            var isSameContainer = Container == containerView;
            Container = containerView;

            // The old listeners watch the previous children's view models, so they are disposed
            // before Children is replaced.
            UnregisterFromSizeChanges();

            // Children are snapshotted into an array, and OnChildrenChanged runs before any layout
            // request so subclasses can rebuild derived data first. New listeners are attached
            // last.
            Children = children.Cast<ICrossView>().ToArray();
            OnChildrenChanged();

            if (isSameContainer)
            {
                TriggerLayout();
            }

            RegisterForSizeChanges();
        }

        public void ResetContents(ILayoutableContainerView containerView)
        {
            // Only the container currently held can clear the contents, so a reset coming from an
            // earlier container does not wipe a newer assignment.
            if (Container == containerView)
            {
                ResetContents();
            }
        }

        /// <summary>
        /// Unlike SetContents, this requests no layout.
        /// </summary>
        private void ResetContents()
        {
            Container = null;

            UnregisterFromSizeChanges();

            Children = Array.Empty<ICrossView>();
        }

        public abstract CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize);

        public abstract void Layout(CrossRect rect);

        protected bool TryGetChildWidget(ICrossView child, out ICrossWidgetView childWidgetView)
        {
            childWidgetView = child as ICrossWidgetView;
            return childWidgetView != null;
        }

        protected bool TryGetChildWidgetViewModel<TWidgetViewModel>(ICrossView child, out TWidgetViewModel widgetViewModel)
            where TWidgetViewModel : class, IWidgetViewModel
        {
            // Returns false when the child is not a widget view or when its view model is of
            // another type.
            if (TryGetChildWidget(child, out var childWidgetView) && childWidgetView.ViewModel is TWidgetViewModel childWidgetViewModel)
            {
                widgetViewModel = childWidgetViewModel;
                return true;
            }

            widgetViewModel = default;
            return false;
        }

        /// <summary>
        /// Returns the first widget child, in Children order, whose view model has the given type
        /// and passes the optional condition; returns null when none does.
        /// </summary>
        protected ICrossWidgetView FindChildWidgetWithViewModelType<TWidgetViewModel>(Func<TWidgetViewModel, bool> condition = null)
            where TWidgetViewModel : class, IWidgetViewModel
        {
            foreach (var child in Children)
            {
                if (TryGetChildWidget(child, out var childWidgetView) && childWidgetView.ViewModel is TWidgetViewModel childWidgetViewModel)
                {
                    if (condition == null || condition(childWidgetViewModel))
                    {
                        return childWidgetView;
                    }
                }
            }

            return null;
        }

        protected ICrossView FindViewByName(string name)
        {
            // Returns the first child with an exactly matching name, or null.
            return Children.FirstOrDefault(child => child.Name == name);
        }

        protected IEnumerable<ICrossView> GetVisibleChildren()
        {
            // This uses the two-argument overload of Where, so IsChildVisible receives each
            // child's index in Children, letting subclasses hide children by position.
            return Children.Where(IsChildVisible);
        }

        protected IReadOnlyList<ICrossView> GetVisibleChildList()
        {
            return GetVisibleChildren().ToList();
        }

        protected virtual bool IsChildVisible(ICrossView child, int childIndex)
        {
            return child.IsVisible;
        }

        protected virtual void OnChildrenChanged()
        {
        }

        public virtual void OnChildVisibilityChanged()
        {
            TriggerLayout();
        }

        protected void TriggerLayout()
        {
            Container?.TriggerLayout();
        }

        private void RegisterForSizeChanges()
        {
            if (Children == null)
            {
                return;
            }

            // Only widget children with resizable view models get a listener on RequestedSize. The
            // listeners are kept so they can be disposed on the next SetContents or reset.
            _requestedSizeChangeListeners = Children
                .OfType<ICrossWidgetView>()
                .Select(childWidget => childWidget.ViewModel)
                .OfType<IResizableWidgetViewModel>()
                .Select(childViewModel => PropertyListener.Create(childViewModel, viewModel => viewModel.RequestedSize, ResizableWidgetRequestedSizeChanged))
                .ToArray();
        }

        private void UnregisterFromSizeChanges()
        {
            if (_requestedSizeChangeListeners == null)
            {
                return;
            }

            foreach (var listener in _requestedSizeChangeListeners)
            {
                listener.Dispose();
            }

            _requestedSizeChangeListeners = null;
        }

        private IDisposable[] _requestedSizeChangeListeners;

        /// <summary>
        /// The subclass hook runs before the layout request, so any state it updates is in place
        /// when layout is requested.
        /// </summary>
        private void ResizableWidgetRequestedSizeChanged()
        {
            OnChildWidgetRequestedSizeChanged();
            TriggerLayout();
        }

        protected virtual void OnChildWidgetRequestedSizeChanged()
        {
        }

        public override void OnUnload()
        {
            // Contents are cleared before the base unload, so the listeners on child view models
            // are disposed and the container is released.
            ResetContents();
            base.OnUnload();
        }
    }
}
