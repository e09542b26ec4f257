/*
 * Fills each row of the team selector list from a TeamSelectorItemViewModel, using the team
 * selector item layout. For each row it gives the view a binding context for that item. It then
 * binds caption and description text, description visibility, an icon and a team color strip. The
 * row's root view must be a BindingOwnerListViewItem, because the method casts it to that type and
 * to IBindingOwnerView.
 */
using Android.Content;
using DorvaLin.Android.Core.Views.Bindable;
using Android.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    public class TeamSelectorViewAdapter : BindableAdapter
    {
        public TeamSelectorViewAdapter(Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_ListItem_TeamSelector;
        }

        /// <summary>
        /// Each time a row is bound, it gets a new binding context built only from itemDataContext.
        /// </summary>
        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            ((IBindingOwnerView)view).BindingContext = new MvxAndroidBindingContext(Context, null, itemDataContext);

            TextView itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            TextView itemSecondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            ImageView itemIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            View itemTeamColor = view.FindViewById<View>(Resource.Id.teamSelectorItemTeamColor);

            var bindingSet = ((BindingOwnerListViewItem) view).CreateBindingSet<BindingOwnerListViewItem, TeamSelectorItemViewModel>();

            bindingSet.Bind(itemMainText).For(v => v.Text).To(item => item.Caption).OneWay();
            bindingSet.Bind(itemSecondaryText).For(v => v.Text).To(item => item.Description).OneWay();
            // Description also drives visibility through the "VisibilityString" converter.
            bindingSet.Bind(itemSecondaryText).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString");
            // The icon uses the custom "CrossImage" binding target, and TeamColor uses the
            // "AndroidColor" converter to set the strip's background.
            bindingSet.Bind(itemIcon).For("CrossImage").To(item => item.Icon).OneWay();
            bindingSet.Bind(itemTeamColor).For("BackgroundColor").To(vm => vm.TeamColor).WithConversion("AndroidColor");

            bindingSet.Apply();
        }
    }
}
