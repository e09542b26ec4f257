/*
 * Shows HTML text taken from the bound view model instead of a URL, reusing HtmlFrameView for
 * everything else.
 */
using System;
using System.Text;
using Android.Content;
using Android.Webkit;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Xamarin.Essentials;
using File = Java.IO.File;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
	[WidgetViewFor(typeof(ResourceHtmlViewerViewModel), FormState.Read)]
	public class ResourceHtmlViewerView : HtmlFrameView
	{
		public ResourceHtmlViewerView(Context context) : base(context)
		{
		}

		public string ResourceHtmlString
		{
			// The getter always returns null; only the binding's writes have an effect.
			get => null;
			set
			{
				// The text is encoded to UTF-8, then to base64, and loaded with the base64 flag so
				// that characters such as '#' or '%' are not read as URL escapes. For example "é"
				// becomes the bytes C3 A9, which the utf-8 charset decodes back.
				var bytes = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
				LoadData(bytes, "text/html; charset=utf-8", "base64");
			}
		}

		public override void SetBindings(WidgetViewModel viewModel)
		{
			base.SetBindings(viewModel);
			// Creates a fresh binding context for this view's own binding set, replacing the one
			// the base call made.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			var set = this.CreateBindingSet<ResourceHtmlViewerView, ResourceHtmlViewerViewModel>();
			set.Bind(this).For(v => v.ResourceHtmlString).To(vm => vm.ResourceHtmlText);
			set.Apply();
		}
	}
}
