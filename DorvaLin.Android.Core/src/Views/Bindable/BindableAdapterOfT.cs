using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// A <see cref="BindableAdapter"/> whose rows are bound to items of one type (the form the list adapters of
    /// the widget views derive from).
    /// </summary>
    public abstract class BindableAdapter<TItem> : BindableAdapter
    {
        protected BindableAdapter(Context context, IMvxBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        protected abstract void SetBindingsForItem(int position, global::Android.Views.View view, TItem itemDataContext);

        protected sealed override void SetBindingsForItem(int position, global::Android.Views.View view, object itemDataContext)
        {
            SetBindingsForItem(position, view, (TItem)itemDataContext);
        }
    }
}
