/*
 * Extends the bindable adapter to select one item, select several by index, or clear all
 * selections.
 */
using System.Collections.Generic;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public interface IBindableRecyclerViewAdapter : IBindableAdapter
    {
        #region Methods
        void SetSelection(int itemIndex);
        void SetSelections(IEnumerable<int> itemIndices);
        void ClearSelections();
        #endregion
    }
}
