/*
 * Extension helpers that fill a view group with the platform views of cross widget views. One
 * variant replaces every existing child. The spaced variants give each child a top margin of the
 * standard inside space and lower the group's top padding by the same amount, so the first child
 * keeps the original padding and later children are spaced evenly. The variant that excludes the
 * first child adds the first child with no margin. Before delegating, it raises the padding by the
 * amount the spaced variant removes, so the net padding stays the same.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using DorvaLin.Core.Framework.Widget.View;
// ReSharper disable UnusedMember.Global

namespace DorvaLin.Android.Core.Views.Widget
{
    public static class WidgetExtensions
    {
        public static void ReplaceChildren(this ViewGroup viewGroup, IEnumerable<ICrossWidgetView<View>> children)
        {
            if (viewGroup == null)
            {
                return;
            }

            // Existing children are removed first, and the new ones are added in enumeration
            // order.
            viewGroup.RemoveAllViews();

            foreach (ICrossWidgetView<View> child in children)
            {
                viewGroup.AddView(child.PlatformView);
            }
        }
        
        public static void SetChildrenWithStandardSpace(this ViewGroup viewGroup, IEnumerable<ICrossWidgetView<View>> children)
        {
            if (viewGroup == null)
            {
                return;
            }

            var standardSpace = viewGroup.Resources.GetDimensionPixelSize(Resource.Dimension.FormStandardInsideSpace);
            
            // Example: padding 16 and space 8 give padding 8; the first child's margin of 8 puts
            // it back at 16, and later children are 8 apart. Existing children are not removed.
            viewGroup.SetPadding(viewGroup.PaddingLeft, viewGroup.PaddingTop - standardSpace, viewGroup.PaddingRight, viewGroup.PaddingBottom);
            
            foreach (ICrossWidgetView<View> child in children)
            {
                SetChildMarginTop(viewGroup, child, standardSpace);
                    
                viewGroup.AddView(child.PlatformView);
            }
        }

        private static void SetChildMarginTop(ViewGroup viewGroup, ICrossWidgetView<View> child, int standardSpace)
        {
            // The child's parameters are copied from the group's own layout parameters. If those
            // are not margin parameters, the child keeps its parameters, although the padding was
            // already lowered.
            if (!(viewGroup.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return;
            }
            
            var childParams = new ViewGroup.MarginLayoutParams(layoutParams);
            childParams.SetMargins(0, standardSpace, 0, 0);
            child.PlatformView.LayoutParameters = childParams;
        }
        
        public static void SetChildrenWithStandardSpaceExcludingFirst(this ViewGroup viewGroup, IEnumerable<ICrossWidgetView<View>> children)
        {
            // First throws on an empty sequence, and a null view group is not checked here.
            var childrenList = children as IList<ICrossWidgetView<View>> ?? children.ToList();
            
            ICrossWidgetView<View> child = childrenList.First();
            viewGroup.AddView(child.PlatformView);

            // The spaced path below shrinks the top padding for a first margin that is not applied here.
            var standardSpace = viewGroup.Resources.GetDimensionPixelSize(Resource.Dimension.FormStandardInsideSpace);
            viewGroup.SetPadding(viewGroup.PaddingLeft, viewGroup.PaddingTop + standardSpace, viewGroup.PaddingRight, viewGroup.PaddingBottom);

            // Except removes every item equal to the first and also drops duplicates among the
            // rest.
            IEnumerable<ICrossWidgetView<View>> remainder = childrenList.Except(new List<ICrossWidgetView<View>> { child });
            viewGroup.SetChildrenWithStandardSpace(remainder);
        }
    }
}
