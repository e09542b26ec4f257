/*
 * Adapts the layoutable container view to the cross-platform container contract, mapping
 * visibility, background color and the child list onto the Android view.
 */
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Widget.Container;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Views.Controls.Panel
{
    public class LayoutableContainerControl : LayoutableContainerView, ICrossLayoutableContainerControl
    {
        /// <summary>
        /// Kept so the getter returns the last color set; a null color clears the background
        /// drawable instead of setting a transparent color.
        /// </summary>
        private Color? _backgroundColor;

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public Color? BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                if (value != null)
                    SetBackgroundColor(value.Value.ToAndroidColor());
                else
                    Background = null;
            }
        }

        public System.Collections.Generic.IEnumerable<DorvaLin.Core.Framework.Common.Controls.ICrossControl> Children
        {
            get { return this.ChildViews.Select(widget => widget.PlatformView).OfType<ICrossControl>(); }
            // The getter lists those platform views of ChildViews that implement ICrossControl.
            // The setter keeps only entries that are Android views, wraps each with
            // CrossView.Create and passes them to SetChildren, dropping the rest without notice. A
            // null value throws from OfType.
            set { this.SetChildren(value.OfType<View>().Select(view => CrossView.Create(view))); }
        }

        public LayoutableContainerControl(Context context) : base(context)
        {
        }

        public LayoutableContainerControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
