/*
 * Declares a two-method contract: select one item by index, or clear the selections.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
    public interface ISelectableAdapter
    {
        void SetSelection(int itemIndex);
        void ClearSelections();       
    }
}
