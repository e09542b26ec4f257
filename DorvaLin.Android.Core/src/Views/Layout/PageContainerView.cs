/*
 * Builds a vertical container that fills its parent and holds the Android views produced from a
 * page's content, with the page's background color or the form background by default. Elements
 * whose control is not an Android View are skipped, and any WebView sets RequiresFocusWorkaround
 * for callers to read.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Pages;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class PageContainerView : LinearLayout, IPopupContentContainerView
    {
        public bool RequiresFocusWorkaround { get; private set; }

        public PageContainerView(Context context, ICrossPageWithControlContent page)
            : base(context)
        {
            Orientation = Orientation.Vertical;

            this.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            SetBackgroundColor((page.BackgroundColor ?? Colors.FormBackground).ToAndroidColor());

            CreateContent(page);
        }

        private void CreateContent(ICrossPageWithControlContent page)
        {
            // add views from the view model
            foreach(var element in page.CreateContent())
            {
                if(element.Control is View view)
                {
                    if(element.Control is WebView)
                        RequiresFocusWorkaround = true;

                    // Adds each child without requesting a layout; a single RequestLayout follows
                    // the loop.
                    this.AddViewInLayout(view, -1, CreateLayoutParams(element.VerticalSizing), true);
                }
            }

            this.RequestLayout();
        }

        private LinearLayout.LayoutParams CreateLayoutParams(CrossPageElementSizing verticalSizing)
        {
            // Wrap elements take their own height; all others get height 0 and weight 1, so two
            // such elements split the remaining height equally.
            if(verticalSizing == CrossPageElementSizing.Wrap)
                return new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            return new LinearLayout.LayoutParams(LayoutParams.MatchParent, 0, 1f);
        }
    }
}
