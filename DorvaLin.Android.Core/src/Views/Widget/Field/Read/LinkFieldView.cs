/*
 * Shows a link field as a tappable row with a caption, an optional description, an icon and a
 * navigation arrow, all bound one way to a LinkFieldViewModel. Tapping anywhere on the view runs
 * the target navigation command. Layout, stretching and background coloring come from the base
 * read view through the overridden properties.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    [WidgetViewFor(typeof(LinkFieldViewModel))]
    public sealed class LinkFieldView : BaseFieldReadView<LinkFieldViewModel>
    {
        private readonly TextView _captionTextView;
        private readonly TextView _descriptionTextView;

        private readonly ImageView _iconView;
        private readonly ImageView _navigationArrowIconView;

        protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_Link;

        protected override bool ValuePresenterHorizontalStretched => true;

        protected override FieldValueColoring ValueColoring => FieldValueColoring.Background;

        /// <summary>
        /// The lookups run after the base constructor, so they can only find views that are already
        /// in place by then.
        /// </summary>
        public LinkFieldView(Context context) : base(context)
        {
            _captionTextView = FindViewById<TextView>(Resource.Id.linkFieldWidgetCaption);
            _descriptionTextView = FindViewById<TextView>(Resource.Id.linkFieldWidgetDescription);
            _iconView = FindViewById<ImageView>(Resource.Id.linkFieldWidgetIcon);
            _navigationArrowIconView = FindViewById<ImageView>(Resource.Id.linkFieldWidgetNavigationArrowIcon);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, LinkFieldViewModel> set)
        {
            set.Bind(_captionTextView)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();

            // Both caption and description get strikethrough while the view model is deactivated.
            set.Bind(_captionTextView)
                .For("Strikethrough")
                .To(vm => vm.Deactivated)
                .OneWay();

            set.Bind(_descriptionTextView)
                .For(view => view.Text)
                .To(vm => vm.Description)
                .OneWay();

            // The description's visibility is bound to the description string itself, through the
            // converter registered as VisibilityString.
            set.Bind(_descriptionTextView)
                .For(view => view.Visibility)
                .To(vm => vm.Description)
                .WithConversion("VisibilityString")
                .OneWay();

            set.Bind(_descriptionTextView)
                .For("Strikethrough")
                .To(vm => vm.Deactivated)
                .OneWay();

            set.Bind(_iconView)
                .For("CrossImage")
                .To(vm => vm.LinkIcon)
                .OneWay();
            
            // The arrow shows only when IsNavigatable is true, but the Click binding below is
            // attached whether or not it is.
            set.Bind(_navigationArrowIconView)
                .For(view => view.Visibility)
                .To(vm => vm.IsNavigatable)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(this)
                .For("Click")
                .To(vm => vm.NavigateToTargetCommand)
                .OneWay();
        }

        /// <summary>
        /// Adds no accessibility bindings for this field.
        /// </summary>
        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, LinkFieldViewModel> set)
        {
        }
    }
}
