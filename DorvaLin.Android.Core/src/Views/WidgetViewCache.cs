/*
 * Specializes the shared widget view cache for Android View instances.
 */
using Android.Views;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views
{
	public class WidgetViewCache : WidgetViewCacheBase<View>, IWidgetViewCache
	{
		public WidgetViewCache()
		{
		}
	}
}
