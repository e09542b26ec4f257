/*
 * Text field edit view whose content area is a web view that shows a formatted preview. The web
 * view's height, channel and URI come from the view model. The nested control turns the bound
 * height into layout parameters, with a minimum height.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.Web;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
	public class FormattedPreviewTextFieldEditView : TextFieldEditView
	{
		/// <summary>
		/// Minimum height in points; bound heights below this are raised to it.
		/// </summary>
		private const int MIN_HEIGHT = 32;

		private ResizeableWebViewControl _webViewControl;

		public FormattedPreviewTextFieldEditView(Context context)
			: base(context)
		{
		}

		protected override View GetContentView()
		{
			// Creates the control on first call and returns the same instance afterwards. It is
			// built with the application context rather than the view's own context.
			return _webViewControl ?? (_webViewControl = new ResizeableWebViewControl(Context.ApplicationContext));
		}

		protected override void SetContentBindings(MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set)
		{
			// Binds to the control held in _webViewControl, which GetContentView creates.
			set.Bind(_webViewControl).For(view => view.Height).To(vm => vm.FormattedPreviewHeight).OneWay();
			set.Bind(_webViewControl).For(view => view.Channel).To(vm => vm.PreviewChannel).OneWay();
			set.Bind(_webViewControl).For(view => view.Uri).To(vm => vm.PreviewUri).OneWay();
		}

		protected override void SetAccessibilityBindings(MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set)
		{
			base.SetAccessibilityBindings(set);

			set.Bind(_webViewControl).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_preview").OneWay();
		}

		private class ResizeableWebViewControl : WebViewControl
		{
			private int _height;

			/// <summary>
			/// Hides the platform Height so that a bound value becomes a requested height in points
			/// and is applied through layout parameters.
			/// </summary>
			public new int Height
			{
				get => _height;

				set
				{
					_height = value;

					UpdateLayoutParameters();
				}
			}

			public ResizeableWebViewControl(Context context)
				: base(context)
			{
				UpdateLayoutParameters();
			}

			private void UpdateLayoutParameters()
			{
				// For example, a Height of 0 gives 32 points and a Height of 120 gives 120 points,
				// converted to pixels. The width always matches the parent.
				LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Context.ConvertPointsToPixels(Math.Max(Height, MIN_HEIGHT)));
			}
		}
	}
}
