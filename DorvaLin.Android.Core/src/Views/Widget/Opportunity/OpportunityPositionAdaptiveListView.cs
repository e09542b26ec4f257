/*
 * Shows a list of opportunity positions in which group rows and position rows use different
 * layouts, and binds each row view as it is created. For each row the list chooses a layout from
 * the row's view model type. It then gives item rows the shared product search field and calls
 * SetBindings on any row derived from OpportunityPositionBaseItemView. The base row view turns its
 * indent values into left padding, and it paints one coloured strip per group colour along its
 * left edge. The group row binds its caption, sum, indent widths and colours one-way from
 * PositionGroupItemViewModel.
 */
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using AndroidRuntime = global::Android.Runtime;
using AndroidUtilities = global::Android.Util;
using AndroidContent = global::Android.Content;
using AndroidGraphics = global::Android.Graphics;
using AndroidViews = global::Android.Views;
using BaseResource = DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [AndroidRuntime.Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionList")]
    public class OpportunityPositionAdaptiveListView : AdaptiveListView<PositionBaseItemViewModel>
	{
		private readonly int GroupLayout = Resource.Layout.Widget_ListItem_OpportunityPositionGroup;
		private readonly int ItemLayout = Resource.Layout.Widget_ListItem_OpportunityPositionItem;

        public OpportunityPositionAdaptiveListView(AndroidContent.Context context, AndroidUtilities.IAttributeSet attrs):base(context, attrs)
        {
        }

		public EditText ProductSearchEditView { get; set; }
		
		/// <summary>
		/// A row whose view model is a PositionGroupItemViewModel gets the group layout. Every
		/// other row gets the item layout, including a null view model, because the `is` test is
		/// false for null.
		/// </summary>
		protected override int GetItemTemplateIdForItem(PositionBaseItemViewModel viewModel)
		{
			return viewModel is PositionGroupItemViewModel ? GroupLayout : ItemLayout;
		}

	    /// <summary>
	    /// The search edit text is assigned before SetBindings, so an item view already holds it
	    /// when its bindings run. A view that is not an OpportunityPositionBaseItemView gets no
	    /// bindings from this method.
	    /// </summary>
	    protected override void CreateBindingsForItem(BindingOwnerListViewItem view, PositionBaseItemViewModel viewModel)
    	{
			if (view is OpportunityPositionItemView)
			    ((OpportunityPositionItemView)view).ProductSearchEditView = this.ProductSearchEditView;
    	    (view as OpportunityPositionBaseItemView)?.SetBindings();
	    }
	}

    public abstract class OpportunityPositionBaseItemView : BindingOwnerListViewItem
    {
        private int _groupIndentWidth;

        private BaseResource.Color[] _groupColors;

        protected OpportunityPositionBaseItemView(AndroidContent.Context context, AndroidUtilities.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract void SetBindings();

        /// <summary>
        /// Setting this value recomputes the left padding at once. AdditionalIndentWidth does not.
        /// </summary>
        public int GroupIndentWidth
        {
            get { return _groupIndentWidth; }
            set
            {
                _groupIndentWidth = value;
                UpdateGroupIndentWidth();
            }
        }

        /// <summary>
        /// This setter has no side effect, so the value reaches the padding only on the next
        /// GroupIndentWidth assignment. The group view's bindings set this property before
        /// GroupIndentWidth for that reason.
        /// </summary>
        public int AdditionalIndentWidth { get; set; }

        public BaseResource.Color[] GroupColors
        {
            get { return _groupColors; }
            set
            {
                _groupColors = value;
                Invalidate();
            }
        }

        private void UpdateGroupIndentWidth()
        {
            // The two indents are added in points and then converted to pixels. For example, a
            // group indent of 10 and an additional indent of 5 become the pixel width of 15
            // points. Only the left padding changes; the other three paddings are kept.
            var indentWidthInPixels = ContextExtensions.ConvertPointsToPixels(Context, _groupIndentWidth + AdditionalIndentWidth);
            SetPadding(indentWidthInPixels, PaddingTop, PaddingRight, PaddingBottom);
        }

        protected override void OnDraw(AndroidGraphics.Canvas canvas)
        {
            base.OnDraw(canvas);

            var paint = new AndroidGraphics.Paint();

            // The strip width comes from the fixed indent dimension, not from GroupIndentWidth, so
            // the strips do not follow the padding.
            var groupIndentWidth = ContextExtensions.ConvertPointsToPixels(Context, (int)BaseResource.Dimensions.OpportunityPositionIndentWidth);
            var rect = new AndroidGraphics.Rect(0, 0, groupIndentWidth, canvas.Height);
            // Each colour fills one full-height strip, and the rectangle then shifts right by one
            // strip width. With three colours and a width of w pixels, the strips cover 0 to w, w
            // to 2w and 2w to 3w.
            foreach (var color in _groupColors)
            {
                paint.Color = color.ToAndroidColor();
                canvas.DrawRect(rect, paint);
                rect.Offset(groupIndentWidth, 0);
            }
        }
    }

    [AndroidRuntime.Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionGroupItemView")]
    public class OpportunityPositionGroupItemView : OpportunityPositionBaseItemView
    {
        public OpportunityPositionGroupItemView(AndroidContent.Context context, AndroidUtilities.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void SetBindings()
        {
            var captionView = FindViewById<TextView>(Resource.Id.opportunityPositionCaption);
            var sumView = FindViewById<TextView>(Resource.Id.opportunityPositionSum);
			var set = this.CreateBindingSet<OpportunityPositionGroupItemView, PositionGroupItemViewModel>();

			set.Bind(captionView).For(item => item.Text).To(vm => vm.Caption);
			set.Bind(sumView).For(item => item.Text).To(vm => vm.SumText);
			// AdditionalIndentWidth is bound before GroupIndentWidth, so the GroupIndentWidth
			// setter's padding calculation can include it.
			set.Bind(this).For(view => view.AdditionalIndentWidth).To(vm => vm.AdditionalIndentWidth).OneWay();
			set.Bind(this).For(view => view.GroupIndentWidth).To(vm => vm.GroupIndentWidth).OneWay();
			set.Bind(this).For(view => view.GroupColors).To(vm => vm.GroupColors).OneWay();

			set.Apply();
		}
    }
}
