/*
 * Edit-state view for a tags field. The constructor inflates a flexbox layout and hands it to the
 * base view's value area. The two overridden binding hooks fill that flexbox from the field's
 * separated values and make a click on the value area run the command that shows the tag selector.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using Android.Flexbox;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tags
{
    [WidgetViewForAttribute(typeof(TagsFieldViewModel), FormState.Edit, FormStyle.Default)]
    public class TagsFieldEditView : BaseLabelAndValueFieldEditView<TagsFieldViewModel>
    {
        private readonly FlexboxLayout _flexbox;

        public TagsFieldEditView(Context context) : base(context)
        {
            // Inflated with no parent, so it enters the hierarchy only through
            // AddCustomValuePresenter; the flexbox is kept in a field because ValueBinding binds
            // to it.
            var scrollContainer = Inflate(Context, Resource.Layout.Widget_Field_Suggested_FlexBox, null);
            _flexbox = scrollContainer.FindViewById<FlexboxLayout>(Resource.Id.flexbox);
            ValueLabelContainerView.AddCustomValuePresenter(scrollContainer);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TagsFieldViewModel> set)
        {
            // The custom TagViewCreator target receives the whole separated value list and builds
            // the flexbox content from it.
            set.Bind(_flexbox)
                .For("TagViewCreator")
                .To(vm => vm.SeparatedValueList)
                .OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, TagsFieldViewModel> set)
        {
            // Calling the base first keeps the bindings the base class adds alongside the click
            // binding added here.
            base.AdditionalBindings(set);

            set.Bind(ValueLabelContainerView)
                .For(v => v.ClickCommand)
                .To(vm => vm.ShowTagSelectorCommand)
                .OneWay();
        }
    }
}
