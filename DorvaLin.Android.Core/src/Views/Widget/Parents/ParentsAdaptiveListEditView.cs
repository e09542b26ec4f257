/*
 * Shows a list of parent items in edit form. Each row comes from the Widget_ParentsListItemEdit
 * template, and CreateBindingsForItem wires that row's text views, remove image, icon and the row
 * view itself to the item's view model. The row must be a ParentsListItemEditView, because the
 * binding set is created on it and binds its Enabled, IndentWidth and IsMandatory properties.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    /// <summary>
    /// Registers the class with Xamarin.Android under this Java name so that layout XML can declare
    /// it.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.parents.ParentsAdaptiveListEditView")]
    public class ParentsAdaptiveListEditView : AdaptiveListView<ParentsListItemViewModelBase>
    {
        /// <summary>
        /// Selects the edit row layout as the item template for this list.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ParentsListItemEdit;

        public ParentsAdaptiveListEditView(Context context) : base(context)
        {
        }

        public ParentsAdaptiveListEditView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ParentsAdaptiveListEditView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, ParentsListItemViewModelBase viewModel)
        {
            // The cast expects the row built from the edit template to be a
            // ParentsListItemEditView, since the binding set and the last three bindings all go
            // through customView.
            var customView = view as ParentsListItemEditView;
            var mainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var secondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var removeImage = view.FindViewById<ImageView>(Resource.Id.itemX);
            var icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var jobSet = customView.CreateBindingSet<ParentsListItemEditView, ParentsListItemViewModel>();
            jobSet.Bind(mainText).For(v => v.Text).To(item => item.Caption).OneWay();
            jobSet.Bind(secondaryText).For(v => v.Text).To(item => item.Description).OneWay();
            // Description feeds both the text and, through the VisibilityString converter, the
            // secondary line's visibility.
            jobSet.Bind(secondaryText).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString", null);
            jobSet.Bind(removeImage).For(v => v.Visibility).To(item => item.IsDeletable).WithConversion("Visibility", null);
            // Tapping the remove image runs the item's RemoveTargetCommand.
            jobSet.Bind(removeImage).For("Click").To(item => item.RemoveTargetCommand);
            jobSet.Bind(icon).For("CrossImage").To(item => item.Icon).OneWay();
            jobSet.Bind(icon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility", null).OneWay();
            jobSet.Bind(customView).For(v => v.Enabled).To(item => item.IsEnabled).OneWay();
            // IndentWidth and IsMandatory set no mode, so they use the default binding mode;
            // setting IsMandatory swaps the row background in ParentsListItemEditView.
            jobSet.Bind(customView).For(v => v.IndentWidth).To(item => item.IndentWidth);
            jobSet.Bind(customView).For(v => v.IsMandatory).To(item => item.IsMandatory);
            // None of the declared bindings take effect until Apply is called.
            jobSet.Apply();
        }
    }
}
