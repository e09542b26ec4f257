/*
 * Declares an adapter's ItemsChanged event, whose handler gets the adapter and an items-valid
 * flag, plus a handler taking an item view.
 */
using Android.Views;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public interface IBindableAdapter
    {
        #region Events

        event BindableAdapterItemsChangedEventHandler ItemsChanged;

        #endregion
    }

    public delegate void BindableAdapterItemsChangedEventHandler(IBindableAdapter adapter, bool itemsValid);

    public delegate void BindableAdapterItemEventHandler(IBindableAdapter sender, View itemView);
}
