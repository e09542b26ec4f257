/*
 * Binds each row of an object-type filter list to its own item view model. The constructor picks
 * the row layout. For every row, SetBindingsForItem gives the row view a fresh binding context and
 * wires the caption, icon, checkbox and row click to that item.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal.FilterSelector
{
    public class ObjectTypeFilterSelectorAdapter : BindableAdapter<ObjectTypeFilterSelectorItemViewModel>
    {
        // Constructors

        public ObjectTypeFilterSelectorAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            // Every row is inflated from this layout, so it must contain the three controls looked
            // up by id in SetBindingsForItem.
            ItemTemplateId = Resource.Layout.Widget_Internal_ObjectTypeFilterSelectorItem;
        }


        // BindableAdapter

        protected override void SetBindingsForItem(int position, View view, ObjectTypeFilterSelectorItemViewModel itemDataContext)
        {
            // The cast requires the row template's root element to be a BindingOwnerListViewItem;
            // any other root throws InvalidCastException here.
            var itemView = (BindingOwnerListViewItem) view;
            // The context is replaced on every call, so the bindings below resolve against this
            // item's view model and not against whatever the view held before.
            itemView.BindingContext = new MvxBindingContext(dataContext: itemDataContext);

            var objTypeName = view.FindViewById<TextView>(Resource.Id.objectTypeFilterSelectorItemObjectTypeName);
            var objectTypeIconView = view.FindViewById<ImageView>(Resource.Id.listObjectTypeIconView);
            var objTypeCheckBox = view.FindViewById<CheckBox>(Resource.Id.objectTypeFilterSelectorItemObjectTypeCheckBox);

            // The row is made clickable so that the Click binding below has a target that fires.
            itemView.Clickable = true;
            var bindingSet = itemView.CreateBindingSet<BindingOwnerListViewItem, ObjectTypeFilterSelectorItemViewModel>();
            bindingSet.Bind(objTypeName).For(label => label.Text).To(vm => vm.Caption);
            bindingSet.Bind(objectTypeIconView).For("DrawableName").To(vm => vm.Icon);
            bindingSet.Bind(objTypeCheckBox).For("Checked").To(vm => vm.IsSelected);
            bindingSet.Bind(itemView).For("Click").To(vm => vm.OnSelected);
            // Nothing is bound until Apply runs, so every Bind call must come before it.
            bindingSet.Apply();
        }
    }
}
