/*
 * Field row for choosing image quality. Construction inflates a vertical layout holding an
 * action-group header and a value-and-label container. SetBindings binds both to an
 * ImageQualityFieldViewModel in one binding set that is applied at the end. The header shows the
 * image caption, description and icon. The container shows the title and current value, and runs
 * OnClickCommand both when it is tapped and from its dropdown action button.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Widget.View;


namespace DorvaLin.Android.Core.Views.Widget.Internal.ImageQuality
{
    [WidgetViewFor(typeof(ImageQualityFieldViewModel))]
    public class ImageQualityFieldView : LinearLayout, IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        /// <summary>
        /// Casting Context to Activity means the view must be created with an Activity context,
        /// otherwise reading the inflater throws.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)(Context)).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }


        /// <summary>
        /// Every constructor applies FieldGroupStyleAttribute as the default style and then runs
        /// Init to build the child views.
        /// </summary>
        public ImageQualityFieldView(Context context) : base(context, null,
            Resource.Attribute.FieldGroupStyleAttribute)
        {
            Init();
        }

        public ImageQualityFieldView(Context context, IAttributeSet attrs) : base(context, attrs,
            Resource.Attribute.FieldGroupStyleAttribute)
        {
            Init();
        }

        public ImageQualityFieldView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            Resource.Attribute.FieldGroupStyleAttribute)
        {
            Init();
        }

        private void Init()
        {
            // Width fills the parent and height wraps the content inflated below; the layout's
            // children are inflated directly into this LinearLayout.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Orientation = Orientation.Vertical;
            Inflate(this.Context, Resource.Layout.Widget_Internal_ImageQualityField, this);
        }


        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            this.BindingContext = new MvxAndroidBindingContext(Context, (IMvxLayoutInflater)this, viewModel);

            // Both helpers add to this one set, and nothing is bound until set.Apply runs after
            // them.
            var set = this.CreateBindingSet<ImageQualityFieldView, ImageQualityFieldViewModel>();
            this.BindActionGroup(set);

            // Throws InvalidCastException if viewModel is not an ImageQualityFieldViewModel.
            this.BindSelector(set, (ImageQualityFieldViewModel) viewModel);

            set.Apply();
        }


        private void BindActionGroup(MvxFluentBindingDescriptionSet<ImageQualityFieldView, ImageQualityFieldViewModel> set)
        {
            var imageView = this.FindViewById<ImageView>(Resource.Id.DocumentActionGroupIcon);
            var textView = this.FindViewById<TextView>(Resource.Id.DocumentActionGroupTitle);
            var textViewDescription = this.FindViewById<TextView>(Resource.Id.DocumentActionGroupDescription);

            set.Bind(textView).For(t => t.Text).To(vm => vm.ImageCaption).OneWay();
            set.Bind(textViewDescription).For(t => t.Text).To(vm => vm.ImageDescription).OneWay();
            set.Bind(imageView).For("CrossImage").To((ImageQualityFieldViewModel vm) => vm.ImageIcon).OneWay();
        }

        private void BindSelector(
            MvxFluentBindingDescriptionSet<ImageQualityFieldView, ImageQualityFieldViewModel> set,
            ImageQualityFieldViewModel viewModel)
        {
            var valueLabelContainerView = this.FindViewById<FieldValueAndLabelContainer>(Resource.Id.ValueLabelContainer);
            // If the inflated layout has no container, the selector part is skipped and only the
            // header bindings from BindActionGroup are applied.
            if (valueLabelContainerView == null)
            {
                return;
            }
            
            valueLabelContainerView.HasValue = true;
            // The dropdown button's action executes OnClickCommand with a null parameter on the
            // view model captured here, the same command that is bound to ClickCommand below.
            valueLabelContainerView.ActionButtons = new List<FieldActionButtonViewModel>()
            {
                new FieldActionButtonViewModel(
                    "fieldaction_dropdown",
                    () => viewModel.OnClickCommand.Execute(null), ActionButtonType.AboveTheLine
                )
            };

            set.Bind(valueLabelContainerView).For(view => view.Caption).To(vm => vm.Title).OneWay();
            set.Bind(valueLabelContainerView.ValueView).For(view => view.Text).To(vm => vm.StringValue).OneWay();
            set.Bind(valueLabelContainerView.ValueLabelView).For(view => view.Text).To(vm => vm.StringValue).OneWay();
            set.Bind(valueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneWay();
            set.Bind(valueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
            // IsSublabelVisible is turned into a view visibility through the Visibility converter,
            // unlike the string-based VisibilityString converter used for the other rows.
            set.Bind(valueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
            set.Bind(valueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.OnClickCommand).OneWay();
        }
    }
}
