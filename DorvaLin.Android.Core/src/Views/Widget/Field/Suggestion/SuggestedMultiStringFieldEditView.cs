/*
 * Edit-mode view for a multi-value suggestion field. The constructor inflates a flexbox container
 * and installs it as the value presenter. The values are bound into the flexbox as tags, and
 * tapping the value area runs ShowSuggestionSelectorCommand. SuggestedFieldViewTypeSelector
 * returns this view in edit mode when MultiSelect is true.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Widget.Field.Read;
using Android.Flexbox;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;
using Android.OS;
using Java.Lang;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    public sealed class SuggestedMultiStringFieldEditView : BaseLabelAndValueFieldEditView<SuggestedFieldViewModel>
    {
        private readonly FlexboxLayout _flexbox;
        public SuggestedMultiStringFieldEditView(Context context) : base(context)
        {
            // The container is inflated with no parent and then handed to AddCustomValuePresenter,
            // which places it in the value area. _flexbox is kept because ValueBinding binds to
            // it.
            var flexboxContainer = Inflate(Context, Resource.Layout.Widget_Field_Suggested_FlexBox,null);
            _flexbox = flexboxContainer.FindViewById<FlexboxLayout>(Resource.Id.flexbox);
            ValueLabelContainerView.AddCustomValuePresenter(flexboxContainer);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, SuggestedFieldViewModel> set)
        {
            // Replaces the base value binding: Values goes to the flexbox's custom TagViewCreator
            // target, one-way, so the flexbox never writes back to Values.
            set.Bind(_flexbox).For("TagViewCreator").To(vm => vm.Values).OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, SuggestedFieldViewModel> set)
        {
            // The base bindings are kept, and the value area's click is then routed to the
            // selector command.
            base.AdditionalBindings(set);
            set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowSuggestionSelectorCommand).OneWay();
        }
    }
}
