/*
 * Declares a callback type that receives an item's view model object and its integer position.
 */
namespace DorvaLin.Android.Core.Rendering.View.List
{
    public delegate void RenderableListViewItemClickDelegate(object itemViewModel, int position);
}
