/*
 * Creates Android views for widget view types and pairs each view with its view model in a
 * CrossWidget. A type without InflateWidgetViewAttribute is built through its constructor that
 * takes a Context. A type with the attribute is inflated from the layout id in its public static
 * LayoutId field. That id is cached per type, so the reflection lookup is done only once for each
 * type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Views;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views
{
	public class WidgetViewFactory : WidgetViewFactoryBase<View, Context>, IWidgetViewFactory
	{
		/// <summary>
		/// Filled only for attributed types whose LayoutId is nonzero, so a lookup that fails is
		/// repeated on every call.
		/// </summary>
		private readonly IDictionary<Type, int> _widgetLayoutIdMap = new Dictionary<Type, int>();

		public WidgetViewFactory(IWidgetViewCache widgetViewCache)
			: base(widgetViewCache, typeof(WidgetViewFactory).Assembly)
		{
		}

		protected override ICrossWidget<View> CreateWidget(WidgetViewModel childViewModel, View childView)
		{
			return new CrossWidget(childViewModel, childView);
		}

		protected override View CreateView(Type widgetViewType, WidgetViewModel widgetViewModel, Context context)
		{
			return CreateViewInternal(widgetViewType, widgetViewModel, context);
		}

		private View CreateViewInternal(Type widgetViewType, WidgetViewModel widgetViewModel, Context context)
		{
			if (_widgetLayoutIdMap.TryGetValue(widgetViewType, out int layoutId))
			{
				return CreateViewFromLayoutId(layoutId, context);
			}


			if (widgetViewType.GetCustomAttribute<InflateWidgetViewAttribute>() is null)
			{
				return CreateViewFromType(widgetViewType, context);
			}

			// A missing LayoutId field, or one that holds 0, yields 0; the method then returns
			// null and caches nothing.
			layoutId = GetLayoutIdForView(widgetViewType);
			if (layoutId == 0)
				return null;

			_widgetLayoutIdMap[widgetViewType] = layoutId;
			return CreateViewFromLayoutId(layoutId, context);
		}
		
		private View CreateViewFromType(Type widgetViewType, Context context)
		{
			return (View)Activator.CreateInstance(widgetViewType, context);
		}
		
		private View CreateViewFromLayoutId(int layoutId, Context context)
		{
			// With a null parent, the inflater returns the layout's root view unattached, and the
			// root's XML layout params are not applied.
			return LayoutInflater.From(context).Inflate(layoutId, (ViewGroup)null);
		}

		private int GetLayoutIdForView(Type widgetViewType)
		{
			// The value comes back boxed, and the null-coalescing step turns a missing field into
			// 0 before the cast.
			return (int)(widgetViewType.GetField("LayoutId", BindingFlags.Static | BindingFlags.Public)
				?.GetValue(null) ?? 0);
		}
	}
}
