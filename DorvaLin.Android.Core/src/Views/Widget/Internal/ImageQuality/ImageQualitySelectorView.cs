/*
 * Image-quality picker. Construction inflates a layout that contains an
 * ImageQualityAdaptiveListView. SetBindings binds that list's items, item-click command and
 * selected item to an ImageQualitySelectorViewModel.
 */
using Android.Content;
using Android.Util;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ImageQuality
{
    [WidgetViewFor(typeof(ImageQualitySelectorViewModel))]
    public class ImageQualitySelectorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        public ImageQualitySelectorView(Context context) : base(context)
        {
            Init();
        }

        public ImageQualitySelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public ImageQualitySelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        private void Init()
        {
            // The layout's children are inflated directly into this view, so the list looked up in
            // SetBindings is one of its children.
            Inflate(this.Context, Resource.Layout.Widget_Internal_ImageQualitySelector, this);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            this.BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater)this, viewModel);

            var listView = this.FindViewById<ImageQualityAdaptiveListView>(Resource.Id.ListView);

            var set = this.CreateBindingSet<ImageQualitySelectorView, ImageQualitySelectorViewModel>();

            // No mode is given for ItemsSource and ItemClick, so they take the binding framework's
            // default mode.
            set.Bind(listView).For(v => v.ItemsSource).To(vm => vm.Items);
            set.Bind(listView).For(v => v.ItemClick).To(vm => vm.OnItemSelectedCommand);
            // One-way: the list shows the view model's SelectedItem, and a tap on a row reaches
            // the view model only through OnItemSelectedCommand.
            set.Bind(listView).For(v => v.SelectedItem).To(vm => vm.SelectedItem).OneWay();
            set.Apply();
        }
    }
}
