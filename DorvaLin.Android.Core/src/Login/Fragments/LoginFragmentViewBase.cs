/*
 * Base for the login step views: each subclass binds itself to its view model in SetBindings and
 * may name a child to focus first.
 */
using Android.Content;
using Android.Util;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
    public abstract class LoginFragmentViewBase : global::Android.Widget.LinearLayout, DorvaLin.Android.Core.Views.Bindable.IBindingOwnerView, IMvxBindingContextOwner
    {
        protected LoginFragmentViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract void SetBindings(LoginFragmentViewModel viewModel);

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Null means no child is focused by default.
        /// </summary>
        public virtual global::Android.Views.View DefaultFocusedView => null;
    }
}
