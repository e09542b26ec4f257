/*
 * List view over permission selector items whose SelectedItem property, when set, checks the
 * matching row.
 */
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [Register("dorvaLin.android.core.views.widget.internal.PermissionOwnerListSelectorListView")]
  public class PermissionOwnerListSelectorListView : BindableListView<PermissionSelectorItemViewModel>
  {
    private PermissionSelectorItemViewModel _selectedItem;
    public PermissionSelectorItemViewModel SelectedItem
    {
      get => _selectedItem;
      set
      {
        // The value is stored even when it cannot be shown: if there is no adapter yet, or the
        // value is null, the checked row is left as it is.
        _selectedItem = value;
        if (Adapter == null || _selectedItem == null){return;}
        // IndexOf finds the row by equality among the adapter's current items; for example, the
        // third item gives index 2.
        var index = Adapter.ItemsSource.ToList().IndexOf(_selectedItem);
        SetItemChecked(index, true);
      }
    }

    public PermissionOwnerListSelectorListView(Context context) : base(context){}
    public PermissionOwnerListSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs){}
    public PermissionOwnerListSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr){}
  }
}
