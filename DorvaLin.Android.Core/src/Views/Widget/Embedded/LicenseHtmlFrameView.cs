/*
 * Shows license HTML from a LicenseHtmlViewModel in a read-only form widget. SetBindings binds the
 * view model's ResourceHtmlText to ResourceHtmlString, and each value assigned there is loaded
 * into the frame.
 */
namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
    using System;

    using global::Android.Content;
    using global::Android.Runtime;
    using global::Android.Util;

    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
    using DorvaLin.Core.Framework.Form;
    using DorvaLin.Core.Framework.Widget.View;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using DorvaLin.Core.Framework.Widget;

    [WidgetViewFor(typeof(LicenseHtmlViewModel), FormState.Read, FormStyle.Default)]
    public class LicenseHtmlFrameView : HtmlFrameView
    {
        public LicenseHtmlFrameView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Serves only as a binding target. The getter always returns null, and each assignment
        /// reloads the frame with the new markup.
        /// </summary>
        public string ResourceHtmlString
        {
            get
            {
                return null;
            }

            set
            {
                // The markup is encoded as UTF-8 bytes, then as Base64, and LoadData is told both
                // the charset and the base64 encoding, so non-ASCII characters survive. A null
                // value throws here.
                string encode = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
                LoadData(encode, "text/html; charset=utf-8", "base64");
            }
        }

        public override void SetBindings(WidgetViewModel viewModel)
        {
            base.SetBindings(viewModel);
            // The data context is viewModel, so the binding set below resolves ResourceHtmlText on
            // it.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            MvxFluentBindingDescriptionSet<LicenseHtmlFrameView, LicenseHtmlViewModel> set = this.CreateBindingSet<LicenseHtmlFrameView, LicenseHtmlViewModel>();
            set.Bind(this).For(v => v.ResourceHtmlString).To(vm => vm.ResourceHtmlText);
            set.Apply();
        }
    }
}
