/*
 * Read-mode view for a multi-value suggestion field. Its value presenter is a tag container that
 * shows Values as tags. ValueColor is bound into CustomTagColor, whose setter recolors the tags at
 * once. When no color is set, the tag container is given null colors.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Views.Widget.Field.Read;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Widget.View;
using Android.Content.PM;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Drawing.Colors;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
	public class SuggestedMultiStringFieldView : BaseFieldReadView<SuggestedFieldViewModel>
	{
		private readonly TagContainerView _tagContainerView;

		/// <summary>
		/// Layout used for the value area; it must contain the tagContainer id looked up in the
		/// constructor.
		/// </summary>
		protected override int ValuePresenterLayoutId => Resource.Layout.Widget_Field_Read_Presenter_Tags;

		protected override bool ValuePresenterHorizontalStretched => true;

		protected override int IconVerticalOffset => 8;

		private Color? _customTagColor;

		/// <summary>
		/// Setting this, including to null, immediately recolors the tags through UpdateTagColors.
		/// </summary>
		public Color? CustomTagColor
		{
			get => _customTagColor;
			set
			{
				_customTagColor = value;
				UpdateTagColors();
			}
		}

		public SuggestedMultiStringFieldView(Context context) : base(context)
		{
			_tagContainerView = FindViewById<TagContainerView>(Resource.Id.tagContainer);
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, SuggestedFieldViewModel> set)
		{
			set.Bind(_tagContainerView).For(v => v.Tags).To(vm => vm.Values).OneWay();
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldReadView, SuggestedFieldViewModel> set)
		{
			base.AdditionalBindings(set);
			// The binding targets this view, not a child, so ValueColor changes arrive through the
			// CustomTagColor setter.
			set.Bind<SuggestedMultiStringFieldView>(this).For(v => v.CustomTagColor).To(vm => vm.ValueColor).OneWay();
		}

		/// <summary>
		/// Left empty, so the base accessibility binding for the value is not applied to this tag
		/// view.
		/// </summary>
		protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, SuggestedFieldViewModel> set)
		{ }

		private void UpdateTagColors()
		{
			// No custom color: null is passed for both background and text, leaving the choice to
			// SetTagColors.
			if (!CustomTagColor.HasValue)
			{
				_tagContainerView.SetTagColors(null, null);
			}
			else
			{
				var customTagColor = CustomTagColor!.Value;
				// The text color is chosen from the tag color against a contrast threshold,
				// picking the dark or light field text color, so tag text stays readable on the
				// colored background.
				var customTagTextColor = customTagColor.SelectForegroundColorConsideringThresholdContrast(Colors.FieldWidgetColoredBackgroundTextThreshold, Colors.FieldWidgetColoredBackgroundTextDark, Colors.FieldWidgetColoredBackgroundTextLight);

				_tagContainerView.SetTagColors(customTagColor.ToAndroidColor(), customTagTextColor.ToAndroidColor());
			}
		}
	}
}
