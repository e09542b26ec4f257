/*
 * Arranges up to three children: an optional fixed-content widget, a part selector and a holder
 * for the displayed part. Their placement is handed to a PartsLayouter, which the view also
 * installs as the base class's Layouter. Values bound from PartsViewModel are cached in fields and
 * forwarded to the selector only once it exists; SetupChildren builds the selector and holder on
 * the first attach and copies the cached values into them. Every detach clears the bindings, and
 * the next attach rebuilds them from the old context's DataContext. Each new DisplayedPart gets a
 * freshly created widget view, which replaces the holder's content.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using System.Windows.Input;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.CrossCore;

namespace DorvaLin.Android.Core.Views.Widget.Layout.Parts
{
    [WidgetViewFor(typeof(PartsViewModel))]
    public class PartsView : LayoutableContainerView, IBindingOwnerWidgetView, IMvxLayoutInflater, IFullSizeRootWidgetView
    {
        /// <summary>
        /// Implements IMvxLayoutInflater by casting Context to Activity, which throws
        /// InvalidCastException for any other context.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;

        private View _fixedContentView;
        private PartSelectorView _partSelectorView;

        private ICrossHolderView<View> _displayedPartHolderView;
        private View _displayedPartView;

        private PartsLayouter _partsLayouter;
        public PartsLayouter PartsLayouter
        {
            get { return _partsLayouter; }
            set
            {
                _partsLayouter = value;
                // Keeps the base class's Layouter pointing at the same object, so layout passes
                // and the part-specific calls in this class use one layouter.
                Layouter = value;
            }
        }

        private WidgetViewModel _fixedContent;
        public WidgetViewModel FixedContent
        {
            get { return _fixedContent; }
            set
            {
                _fixedContent = value;
                // UpdateFixedContent only rebuilds the view. That view is placed among the
                // children only if it exists when SetupChildren first runs.
                UpdateFixedContent();
            }
        }

        private CrossViewVisibility _partSelectorVisibility;
        public CrossViewVisibility PartSelectorVisibility
        {
            get { return _partSelectorVisibility; }
            set
            {
                // Skipping equal values avoids a needless layout pass, since every change below
                // also triggers layout.
                if (_partSelectorVisibility == value)
                {
                    return;
                }

                _partSelectorVisibility = value;
                // UpdatePartSelectorVisibility dereferences PartsLayouter, so the Layouter binding
                // must have delivered a value before this one.
                UpdatePartSelectorVisibility();
                TriggerLayout();
            }
        }

        private IReadOnlyList<PartViewModel> _parts;
        public IReadOnlyList<PartViewModel> Parts
        {
            get { return _parts; }
            set
            {
                _parts = value;
                // Before the first attach the selector does not exist yet, and SetupChildren
                // copies the cached value into it then. The three setters below follow the same
                // pattern.
                if (_partSelectorView != null)
                {
                    _partSelectorView.Parts = value;
                }
            }
        }

        private PartViewModel _displayedPart;
        public PartViewModel DisplayedPart
        {
            get { return _displayedPart; }
            set
            {
                _displayedPart = value;
                UpdateDisplayedPart();
            }
        }

        private PartViewModel _selectedPart;
        public PartViewModel SelectedPart
        {
            get { return _selectedPart; }
            set
            {
                _selectedPart = value;
                if (_partSelectorView != null)
                {
                    _partSelectorView.CurrentPart = value;
                }
            }
        }

        private ICommand _openPartSelectorCommand;
        public ICommand OpenPartSelectorCommand
        {
            get { return _openPartSelectorCommand; }
            set
            {
                _openPartSelectorCommand = value;
                if (_partSelectorView != null)
                {
                    _partSelectorView.OpenPartSelectorCommand = value;
                }
            }
        }

        private ICommand _selectPartCommand;
        public ICommand SelectPartCommand
        {
            get { return _selectPartCommand; }
            set
            {
                _selectPartCommand = value;
                if (_partSelectorView != null)
                {
                    _partSelectorView.SelectPartCommand = value;
                }
            }
        }

        /// <summary>
        /// Resolved from IOC when the view is constructed, and used to build both the fixed-content
        /// and displayed-part views.
        /// </summary>
        private readonly IWidgetViewFactory _widgetViewFactory = IOC.Resolve<IWidgetViewFactory>();

        /// <summary>
        /// Set when a detach clears the bindings, so the next attach knows to recreate them.
        /// </summary>
        private bool _bindingsCleared;

        public PartsView(Context context) : base(context)
        {
        }

        public IMvxBindingContext BindingContext { get; set; }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<PartsView, PartsViewModel>();

            set.Bind(this).For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(this).For(view => view.PartsLayouter)
                .To(vm => vm.Layouter)
                .OneWay();

            set.Bind(this).For(view => view.FixedContent)
                .To(vm => vm.FixedContent)
                .OneWay();

            set.Bind(this).For(view => view.PartSelectorVisibility)
                .To(vm => vm.PartSelectorVisibility)
                .OneWay();

            set.Bind(this).For(view => view.Parts)
                .To(vm => vm.Parts)
                .OneWay();

            set.Bind(this).For(view => view.DisplayedPart)
                .To(vm => vm.DisplayedPart)
                .OneWay();

            set.Bind(this).For(view => view.SelectedPart)
                .To(vm => vm.SelectedPart)
                .OneWay();

            set.Bind(this).For(view => view.OpenPartSelectorCommand)
                .To(vm => vm.OpenPartSelectorCommand)
                .OneWay();

            set.Bind(this).For(view => view.SelectPartCommand)
                .To(vm => vm.SelectPartCommand)
                .OneWay();

            set.Apply();
        }

        private void SetupChildren()
        {
            // The holder exists only after a previous run, so the children are built once and
            // survive detach and reattach.
            if (_displayedPartHolderView != null)
            {
                return;
            }

            _partSelectorView = new PartSelectorView(Context)
            {
                Parts = Parts,
                CurrentPart = SelectedPart,
                OpenPartSelectorCommand = OpenPartSelectorCommand,
                SelectPartCommand = SelectPartCommand,
            };
            // Applies the current visibility to the new selector and to the layouter, which
            // requires PartsLayouter to be set.
            UpdatePartSelectorVisibility();

            _displayedPartHolderView = CrossView.CreateHolder(Context, "currentPart");

            var children = new List<ICrossView<View>>();
            if (_fixedContentView != null)
            {
                children.Add(new CrossWidgetView(FixedContent, CrossView.Create(_fixedContentView, "fixedContent")));
            }
            if (_partSelectorView != null)
            {
                children.Add(CrossView.Create(_partSelectorView, "partSelector"));
            }
            // The holder is always added last, after the optional fixed view and the selector.
            children.Add(_displayedPartHolderView);

            SetChildren(children);

            // Shows any part that was set before the children existed.
            ShowCurrentDisplayedPart();
        }

        private void UpdateFixedContent()
        {
            // Takes the first view the factory returns, or null when FixedContent is null or the
            // factory returns none.
            _fixedContentView = FixedContent != null ? _widgetViewFactory.CreateNonRoot(FixedContent, Context).FirstOrDefault() : null;
        }

        private void UpdatePartSelectorVisibility()
        {
            // Hidden reserves the selector's space while hiding it; Collapsed frees the space. The
            // selector view is Gone in both cases, so the layouter alone keeps the gap.
            PartsLayouter.ReservePartSelectorSpace = PartSelectorVisibility == CrossViewVisibility.Hidden;
            if (_partSelectorView != null)
            {
                _partSelectorView.Visibility = PartSelectorVisibility == CrossViewVisibility.Visible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private void UpdateDisplayedPart()
        {
            // A new view is created on every set, even for the same part. When there is no part,
            // or the factory returns no view, the holder's content becomes null.
            _displayedPartView = DisplayedPart != null ? _widgetViewFactory.CreateNonRoot(DisplayedPart, Context).FirstOrDefault() : null;
            ShowCurrentDisplayedPart();
        }

        private void ShowCurrentDisplayedPart()
        {
            // Before the first attach there is no holder, so the view stays in _displayedPartView
            // until SetupChildren shows it.
            if (_displayedPartHolderView == null)
            {
                return;
            }

            _displayedPartHolderView.SetContentView(_displayedPartView);
            // The layouter may still be null here, and in that case the update is skipped.
            PartsLayouter?.UpdateCurrentPartLayout(true);
        }

        public void OnRootSizeChanged(global::DorvaLin.Android.Core.Util.Size newSize)
        {
            OnParentSizeChanged(newSize);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (_bindingsCleared)
            {
                _bindingsCleared = false;
                // The old BindingContext is kept after ClearAllBindings, and its DataContext
                // supplies the view model. For example, attach, detach and attach again rebinds to
                // that same model, after first resetting the flag.
                SetBindings(BindingContext.DataContext as WidgetViewModel);
            }
            // Runs after rebinding, so a first attach uses the values the bindings delivered. On
            // later attaches it returns at once.
            SetupChildren();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Bindings are cleared on every detach and re-created on the next attach.
            if (BindingContext != null)
            {
                BindingContext.ClearAllBindings();
                _bindingsCleared = true;
            }
        }
    }
}
