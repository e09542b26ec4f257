/*
 * Resizes a view tree in place after its content changes. The root is measured first, then every
 * visible descendant that wraps content is laid out at its measured size, keeping its left and top
 * edges. A normal layout pass is requested last. Measure must run before the recursive walk,
 * because the walk reads the measured sizes it produces.
 */
using Android.Views;

namespace DorvaLin.Android.Core.Util
{
	public static class ViewLayoutExtensions
	{
		/// <summary>
		/// See https://github.com/MvvmCross/MvvmCross/issues/3478
		/// </summary>
		public static void RelayoutContent(this ViewGroup viewGroup, bool relayoutAllNodes = false)
		{
			WrapContent(viewGroup, relayoutAllNodes, MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified);
		}

		private static void WrapContent(ViewGroup subTreeRoot, bool relayoutAllNodes, MeasureSpecMode subTreeRootWidthMeasureSpec, MeasureSpecMode subTreeRootHeightMeasureSpec)
		{
			if (subTreeRoot == null)
			{
				return;
			}

			var layoutParams = subTreeRoot.LayoutParameters;
			// Casting the mode alone gives a spec of size 0 with that mode. A non-wrap dimension
			// that already has a size is pinned instead, e.g. width 300 becomes Exactly 300.
			var rootMeasureSpecWidth = (int)subTreeRootWidthMeasureSpec;
			if (layoutParams.Width != ViewGroup.LayoutParams.WrapContent && subTreeRoot.Width > 0)
			{
				rootMeasureSpecWidth = View.MeasureSpec.MakeMeasureSpec(subTreeRoot.Width, MeasureSpecMode.Exactly);
			}

			var rootMeasureSpecHeight = (int)subTreeRootHeightMeasureSpec;
			if (layoutParams.Height != ViewGroup.LayoutParams.WrapContent && subTreeRoot.Height > 0)
			{
				rootMeasureSpecHeight = View.MeasureSpec.MakeMeasureSpec(subTreeRoot.Height, MeasureSpecMode.Exactly);
			}

			// measure the immediate children
			subTreeRoot.Measure(rootMeasureSpecWidth, rootMeasureSpecHeight);

			// wrap the immediate children recursively
			WrapContentRecursively(subTreeRoot, relayoutAllNodes);

			// re-layout the immediate children
			subTreeRoot.RequestLayout();
		}

		private static void WrapContentRecursively(View nodeView, bool relayoutAllNodes)
		{
			// Gone views are skipped together with their whole subtree.
			if (nodeView.Visibility == ViewStates.Gone)
			{
				return;
			}

			var layoutParams = nodeView.LayoutParameters;
			// With relayoutAllNodes set, every dimension is treated as wrap content.
			var wrapContentWidth = layoutParams.Width == ViewGroup.LayoutParams.WrapContent || relayoutAllNodes;
			var wrapContentHeight = layoutParams.Height == ViewGroup.LayoutParams.WrapContent || relayoutAllNodes;
			if (wrapContentWidth || wrapContentHeight)
			{
				var shouldLayout = false;
				var requiredRight = nodeView.Right;
				var requiredBottom = nodeView.Bottom;
				// A measured size of 0 leaves that edge as it is; e.g. Left 10 and MeasuredWidth
				// 50 give Right 60.
				if (wrapContentWidth && nodeView.MeasuredWidth > 0)
				{
					requiredRight = nodeView.Left + nodeView.MeasuredWidth;
					shouldLayout = true;
				}

				if (wrapContentHeight && nodeView.MeasuredHeight > 0)
				{
					requiredBottom = nodeView.Top + nodeView.MeasuredHeight;
					shouldLayout = true;
				}

				if (shouldLayout)
				{
					nodeView.Layout(nodeView.Left, nodeView.Top, requiredRight, requiredBottom);
				}
			}

			if (nodeView is ViewGroup viewGroup)
			{
				for (var i = 0; i < viewGroup.ChildCount; i++)
				{
					WrapContentRecursively(viewGroup.GetChildAt(i), relayoutAllNodes);
				}
			}
		}
	}
}
