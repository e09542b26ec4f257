/*
 * Creates Android views for widget view models. The base class finds the view type for a model,
 * with this assembly passed to it. Types marked InflateWidgetView are inflated from the layout id
 * held in their public static LayoutId field, and that id is cached per type. Other types are
 * built through a constructor taking only a Context. Each created view is paired with its view
 * model as a cross widget view.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Views;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget
{
    public class WidgetViewFactory : WidgetViewFactoryBase<View, Context>, IWidgetViewFactory
    {
        /// <summary>
        /// Holds only types that were inflated; types built through a constructor are not cached.
        /// </summary>
        private readonly IDictionary<Type, int> _widgetLayoutIdMap = new Dictionary<Type, int>();
        
        public WidgetViewFactory(IWidgetViewCache widgetViewCache) : base(widgetViewCache, typeof(WidgetViewFactory).Assembly)
        {
        }

        public Type GetWidgetViewType(WidgetViewModel viewModel)
        {
            return FindWidgetViewType(viewModel);
        }

        protected override ICrossWidgetView<View> CreateWidget(WidgetViewModel childViewModel, View childView)
        {
            return new CrossWidgetView(childViewModel, childView);
        }

        protected override View CreateView(Type widgetViewType, WidgetViewModel widgetViewModel, Context context)
        {
            return CreateViewInternal(widgetViewType, widgetViewModel, context);
        }

        private View CreateViewInternal(Type widgetViewType, WidgetViewModel widgetViewModel, Context context)
        {
            // Cached types skip both the attribute check and the reflection lookup.
            if (_widgetLayoutIdMap.TryGetValue(widgetViewType, out int layoutId))
            {
                return CreateViewFromLayoutId(layoutId, context);
            }

            if (widgetViewType.GetCustomAttribute<InflateWidgetViewAttribute>() == null)
            {
                return CreateViewFromType(widgetViewType, context);
            }

            layoutId = GetLayoutIdForView(widgetViewType);
            // A missing LayoutId field, or one that is not an int, yields 0, and the factory then
            // returns a null view.
            if (layoutId == 0)
            {
                return null;
            }

            _widgetLayoutIdMap[widgetViewType] = layoutId;
            return CreateViewFromLayoutId(layoutId, context);
        }

        private View CreateViewFromType(Type widgetViewType, Context context)
        {
            // This needs a public constructor taking a Context. TableView has only a constructor
            // that also takes an IAttributeSet, and it is marked for inflation instead.
            return (View)Activator.CreateInstance(widgetViewType, context);
        }

        private View CreateViewFromLayoutId(int layoutId, Context context)
        {
            // With no parent passed, the layout root's own layout attributes are not applied.
            return LayoutInflater.From(context).Inflate(layoutId, null);
        }

        private int GetLayoutIdForView(Type widgetViewType)
        {
            object layoutIdFieldValue = widgetViewType.GetField("LayoutId", BindingFlags.Static | BindingFlags.Public)?.GetValue(null);
            return layoutIdFieldValue as int? ?? 0;
        }
    }
}
