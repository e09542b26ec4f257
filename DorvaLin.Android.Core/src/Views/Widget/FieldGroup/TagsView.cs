using System;
using System.Linq;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.FieldGroup;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Custom;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using DorvaLin.Core.Base.Resource;
using Android.Runtime;

namespace DorvaLin.Android.Core.Views.Widget.FieldGroup
{
    /// <summary>
    /// Same child container as FieldGroupView, but built by inflating widget_field_group with its
    /// own caption TextView instead of deriving from BlockView.
    /// </summary>
    [WidgetViewForAttribute(typeof(TagsViewModel), FormState.Read, FormStyle.Default)]
    public sealed class TagsView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly FieldGroupFieldsView _fieldGroupContainer;

        public TagsView(Context context) : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            // The layout is attached to this view. The lookups below rely on the fieldGroupCaption
            // and fieldGroupContainer ids inside it.
            var view = Inflate(Context, Resource.Layout.widget_field_group, this);
            _caption = view.FindViewById<TextView>(Resource.Id.fieldGroupCaption);
            _fieldGroupContainer = view.FindViewById<FieldGroupFieldsView>(Resource.Id.fieldGroupContainer);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<TagsView, TagsViewModel>();

            set.Bind(_caption)
                .For(textView => textView.Text)
                .To(vm => vm.Caption);

            // Caption visibility comes from the caption text through the "VisibilityString"
            // converter, so the label follows the caption value.
            set.Bind(_caption)
                .For(textView => textView.Visibility)
                .To(vm => vm.Caption)
                .WithConversion("VisibilityString");

            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Apply();
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<View>> children)
        {
            foreach (var c in children.Select(child => child.PlatformView))
            {
                _fieldGroupContainer.AddView(c);
            }
        }
    }
}
