/*
 * Read-state view for a tags field that binds a tag container to the field's separated values,
 * with the value presenter layout, horizontal stretch and icon offset chosen through the
 * overridden properties. The constructor looks up tagContainer, so that view has to be in the
 * hierarchy once the base constructor has run, or the binding has no target.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Read;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tags
{
    [WidgetViewForAttribute(typeof(TagsFieldViewModel), FormState.Read, FormStyle.Default)]
    public sealed class TagsFieldReadView : BaseFieldReadView<TagsFieldViewModel>
    {
        private readonly TagContainerView _tagContainerView;

        protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_Tags;
        protected override bool ValuePresenterHorizontalStretched => true;
        protected override int IconVerticalOffset => 8;

        public TagsFieldReadView(Context context) : base(context)
        {
            // The minimum height is given in points and converted to device pixels, so the field
            // keeps at least one tag item's height even with no tags.
            SetMinimumHeight(Context.ConvertPointsToPixels(Dimensions.FieldWidgetTagItemHeight));
            _tagContainerView = FindViewById<TagContainerView>(Resource.Id.tagContainer);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TagsFieldViewModel> set)
        {
            set.Bind(_tagContainerView)
               .For(view => view.Tags)
               .To(vm => vm.SeparatedValueList)
               .OneWay();
        }

        /// <summary>
        /// Left empty, so this view adds no value accessibility binding of its own.
        /// </summary>
        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TagsFieldViewModel> set)
        {
        }
    }
}
