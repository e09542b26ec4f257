/*
 * Builds a read-state summary block for RecordSummaryViewModel: a padded vertical stack with a
 * background colour, holding a headline drawn by RecordSummaryRenderer above a container for child
 * widget views. SetBindings ties the block's visibility and the container's layouter to the view
 * model and hands the same view model to the headline as its data context. SetChildren passes the
 * child views straight to the container.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Summary
{
    [WidgetViewFor(typeof(RecordSummaryViewModel), DorvaLin.Core.DSL.Model.Form.FormState.Read)]
    public sealed class RecordSummaryView : StackPanelControl, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        readonly BindingOwnerRenderableView _headlineView;
        readonly LayoutableContainerView _containerView;

        /// <summary>
        /// Creates a new inflater from Context on each access.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public IMvxBindingContext BindingContext { get; set; }

        public RecordSummaryView(Context context) : base(context)
        {
            Orientation = LayoutOrientation.Vertical;
            ItemSpacing = DorvaLin.Core.Base.Resource.Dimensions.RecordSummaryHeadlineChildrenSpacing;

            SetBackgroundColor(DorvaLin.Core.Base.Resource.Colors.BlockContentStyleBackground.ToAndroidColor());
            this.SetPadding(DorvaLin.Core.Base.Resource.Dimensions.BlockContentStylePadding);

            _headlineView = new BindingOwnerRenderableView(context)
            {
                Renderer = new RecordSummaryRenderer()
            };
            // Adding the headline before the container places it first in the vertical stack.
            AddView(_headlineView);

            _containerView = new LayoutableContainerView(context);
            AddView(_containerView);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<RecordSummaryView, RecordSummaryViewModel>();
            // Visibility goes through the converter registered as "Visibility", one way from the
            // view model to the view.
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(_containerView).For(view => view.Layouter).To(vm => vm.Layouter).OneWay();
            set.Apply();

            // The headline is not part of the binding set; it receives the view model through its
            // own DataContext instead.
            _headlineView.DataContext = viewModel;
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            _containerView.SetChildren(children);
        }
    }
}
