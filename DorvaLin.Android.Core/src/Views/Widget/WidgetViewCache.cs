/*
 * Widget view cache base bound to Android views, adding no members of its own.
 */
using Android.Views;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget
{
    public class WidgetViewCache : WidgetViewCacheBase<View>, IWidgetViewCache
    {
    }
}
