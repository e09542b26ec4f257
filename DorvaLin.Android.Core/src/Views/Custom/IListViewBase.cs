/*
 * List view events for item click, icon click and long click, each passing the list view and the
 * item.
 */
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Custom
{
    public interface IListViewBase
    {
        #region Events
        event ListViewEventHandler ListItemClick;
        event ListViewEventHandler ListItemIconClick;
        event ListViewEventHandler ListItemLongClick;
        #endregion
    }

    public delegate void ListViewEventHandler(IListViewBase listView, BindingOwnerListViewItem listViewItem);
}
