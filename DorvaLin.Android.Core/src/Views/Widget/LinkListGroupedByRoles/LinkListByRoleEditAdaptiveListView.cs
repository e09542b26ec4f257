/*
 * Displays an editable list of links, turning each LinkListItemViewModel into one row built from
 * the Widget_ListItem_LinkListByRole_Edit layout. The AdaptiveListView base class gets the row
 * layout from ItemTemplateId and the bindings from the CreateBindingsForItem override. That method
 * finds the row's child views and binds them to the item's properties through one MvvmCross
 * binding set. The edit and delete buttons are bound to the item's commands, so taps go straight
 * to the item view model.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles
{
    /// <summary>
    /// Register gives the class this Java name, so layout XML can refer to it by that name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.LinkListGroupedByRoles.LinkListByRoleEditAdaptiveListView")]
    public class LinkListByRoleEditAdaptiveListView : AdaptiveListView<LinkListItemViewModel>
    {
        /// <summary>
        /// The row layout must contain the five ids that CreateBindingsForItem looks up; a missing
        /// id leaves a null view in the bindings.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_LinkListByRole_Edit;
                
        public LinkListByRoleEditAdaptiveListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// This is the constructor Android uses when it inflates the view from layout XML.
        /// </summary>
        public LinkListByRoleEditAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinkListByRoleEditAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, LinkListItemViewModel viewModel)
        {
            var caption = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var description = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var navigationIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var iconController = view.FindViewById<IconButtonView>(Resource.Id.itemEditIcon);
            var deleteIcon = view.FindViewById<IconButtonView>(Resource.Id.itemDeleteIcon);

            // The set only collects bindings; none of them takes effect until Apply is called at
            // the end.
            var set = view.CreateBindingSet<BindingOwnerListViewItem, LinkListItemViewModel>();

            set.Bind(caption).For(v => v.Text).To(item => item.Caption).OneWay();
            // Deactivated drives the "Strikethrough" target on both text lines, so caption and
            // description always change together.
            set.Bind(caption).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

            set.Bind(description).For(v => v.Text).To(item => item.Description).OneWay();
            // Description feeds both the text and the visibility, through the converter registered
            // as "VisibilityString".
            set.Bind(description).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString").OneWay();
            set.Bind(description).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

            set.Bind(navigationIcon).For("CrossImage").To(vm => vm.Icon).OneWay();
            set.Bind(navigationIcon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility").OneWay();

            // No mode is given for command bindings, so the binding library's default mode
            // applies.
            set.Bind(iconController).For(iconView => iconView.Command).To(vm => vm.EditTargetCommand);
            // Two separate flags set visibility: the edit button follows Editable, and the delete
            // button follows ReadOnly through an inverted converter. Each item's values decide
            // whether both buttons, one or neither are shown.
            set.Bind(iconController).For(iconView => iconView.Visibility).To(vm => vm.Editable).WithConversion("Visibility").OneWay();
            
            set.Bind(deleteIcon).For(iconView => iconView.Command).To(vm => vm.RemoveTargetCommand);
            set.Bind(deleteIcon).For(iconView => iconView.Visibility).To(vm => vm.ReadOnly).WithConversion("InvertedVisibility").OneWay();

            set.Apply();
        }
    }
}
