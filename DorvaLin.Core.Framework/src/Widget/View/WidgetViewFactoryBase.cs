/*
 * Builds platform views from a widget view model tree. Each model is mapped to a view type through
 * the attribute-driven type cache, either directly or through a selector object. The abstract
 * CreateView and CreateWidget produce the platform view and its wrapper. A non-root model marked
 * for inlining adds its children in its own place instead of getting a view. Child-owner views
 * have their children built first and then attached. Only the top-level model may reuse a cached
 * view; children are always built new.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Core.Framework.Widget.View
{
	public abstract class WidgetViewFactoryBase<TViewType, TPlatformCreationParameterType> : IWidgetViewFactory<TViewType,
		TPlatformCreationParameterType> where TViewType : class
	{
		private readonly ILogger _logger = LogManager.Get("WidgetViewFactory");

		private readonly IWidgetViewCache<TViewType> _widgetViewCache;

		private readonly TypeInfo _inlinedViewModelTypeInfo = typeof(IInlinedChildOwnerWidgetViewModel).GetTypeInfo();
		private readonly TypeInfo _childOwnerViewTypeInfo = typeof(IChildOwnerWidgetViewBase<TViewType>).GetTypeInfo();

		/// <summary>
		/// Memoized results of the two IsAssignableFrom checks, keyed by concrete type, so
		/// reflection runs once per type for this factory.
		/// </summary>
		private readonly IDictionary<Type, bool> _inlinedViewModelTypes = new Dictionary<Type, bool>();
		private readonly IDictionary<Type, bool> _childOwnerViewTypes = new Dictionary<Type, bool>();

		internal WidgetViewTypeCache WidgetViewTypes;

		protected WidgetViewFactoryBase(IWidgetViewCache<TViewType> widgetViewCache, Assembly assembly)
		{
			_widgetViewCache = widgetViewCache;
			WidgetViewTypes = new WidgetViewTypeCache(assembly);
		}

		/// <summary>
		/// Root creation never inlines, so the first widget is the model's own view; the result is
		/// null when no view type matches or the view cannot be created.
		/// </summary>
		public TViewType CreateRoot(WidgetViewModel widgetViewModel, TPlatformCreationParameterType platformParameter)
		{
			var widget = CreateWidgets(widgetViewModel, platformParameter, false, true).FirstOrDefault();
			return widget == null ? default(TViewType) : widget.PlatformView;
		}

		/// <summary>
		/// The sequence is lazy: views are created only while it is enumerated, and each
		/// enumeration runs the creation again.
		/// </summary>
		public IEnumerable<TViewType> CreateNonRoot(WidgetViewModel widgetViewModel, TPlatformCreationParameterType platformParameter)
		{
			return CreateWidgets(widgetViewModel, platformParameter, true, true).Select(view => view.PlatformView);
		}

		private IEnumerable<ICrossWidgetView<TViewType>> CreateWidgets(WidgetViewModel widgetViewModel, TPlatformCreationParameterType platformParameter,
			bool canInline, bool canReuse)
		{
			if (widgetViewModel == null)
				yield break;

			var widgetViewModelType = widgetViewModel.GetType();

			if (canInline && ShouldInlineWidgetViewModel(widgetViewModelType))
			{
				foreach (var childWidget in CreateChildWidgets(widgetViewModel, platformParameter))
					yield return childWidget;
				yield break;
			}

			var widgetViewType = FindWidgetViewType(widgetViewModel);
			if (widgetViewType == null)
				yield break;

			var isChildOwnerView = IsChildOwnerWidgetViewType(widgetViewType);
			var isCachingView = canReuse && _widgetViewCache.IsReusableViewType(widgetViewType);
			if (isCachingView)
			{
				// A cached view is returned as it is, without building children again or setting
				// bindings.
				if (_widgetViewCache.TryGetCachedView(widgetViewModel, out var cachedView))
				{
					yield return CreateWidget(widgetViewModel, cachedView);
					yield break;
				}
			}

			// Children are built before their parent view, and ToArray makes each child be created
			// exactly once before it is handed to SetChildren.
			var children = isChildOwnerView ? CreateChildWidgets(widgetViewModel, platformParameter).ToArray() : null;

			var view = CreateView(widgetViewType, widgetViewModel, platformParameter);
			if (view == null)
				yield break;

			if (isChildOwnerView)
				SetChildren(view, children);
			// Bindings are set only after the children are attached.
			if (view is IBindingOwnerWidgetViewBase bindingOwnerWidgetView)
				bindingOwnerWidgetView.SetBindings(widgetViewModel);

			// Only a newly created and fully set-up view goes into the cache.
			if (isCachingView)
				_widgetViewCache.CacheView(widgetViewModel, view);

			yield return CreateWidget(widgetViewModel, view);
		}

		protected Type FindWidgetViewType(WidgetViewModel widgetViewModel)
		{
			var viewTypeEntry = WidgetViewTypes.FindViewTypeEntry(widgetViewModel.GetType(), widgetViewModel.Mode, widgetViewModel.Style);
			if (viewTypeEntry == null)
				return null;

			// A WidgetViewForAttribute names the view type directly, while the type on a
			// WidgetViewTypeSelectorAttribute is a selector that picks a view type for each model
			// instance.
			switch (viewTypeEntry.Attribute)
			{
				case WidgetViewForAttribute _:
					return viewTypeEntry.Type;
				case WidgetViewTypeSelectorAttribute viewTypeSelectorAttribute:
					return FindWidgetViewTypeFromSelector(widgetViewModel, viewTypeEntry.Type, viewTypeSelectorAttribute);
			}

			return null;
		}

		private Type FindWidgetViewTypeFromSelector(WidgetViewModel widgetViewModel, Type viewTypeSelectorType, WidgetViewTypeSelectorAttribute viewTypeSelectorAttribute)
		{
			// The selector is created on the first lookup and stored on the attribute, so later
			// lookups through the same attribute reuse it. If creation throws or the instance is
			// not a selector, the result is null and the next call tries again.
			if (viewTypeSelectorAttribute.Selector == null)
			{
				if (viewTypeSelectorType == null)
					return null;

				try
				{
					viewTypeSelectorAttribute.Selector = Activator.CreateInstance(viewTypeSelectorType) as IWidgetViewTypeSelector;
				}
				catch (Exception ex)
				{
					_logger.Error($"Failed creating widget view type selector {viewTypeSelectorType.Name}", ex);
					return null;
				}
			}

			// An exception from the selector is logged and treated as no match, so this model
			// produces no widget.
			try
			{
				return viewTypeSelectorAttribute.Selector?.SelectViewType(widgetViewModel);
			}
			catch (Exception ex)
			{
				_logger.Error($"Failed selecting widget view type from {viewTypeSelectorType.Name}", ex);
				return null;
			}
		}

		private bool ShouldInlineWidgetViewModel(Type widgetViewModelType)
		{
			if (_inlinedViewModelTypes.TryGetValue(widgetViewModelType, out var shouldInline))
				return shouldInline;

			shouldInline = _inlinedViewModelTypeInfo.IsAssignableFrom(widgetViewModelType.GetTypeInfo());
			_inlinedViewModelTypes[widgetViewModelType] = shouldInline;
			return shouldInline;
		}

		private bool IsChildOwnerWidgetViewType(Type widgetViewType)
		{
			if (_childOwnerViewTypes.TryGetValue(widgetViewType, out var isChildOwnerView))
				return isChildOwnerView;

			isChildOwnerView = _childOwnerViewTypeInfo.IsAssignableFrom(widgetViewType.GetTypeInfo());
			_childOwnerViewTypes[widgetViewType] = isChildOwnerView;
			return isChildOwnerView;
		}

		private IEnumerable<ICrossWidgetView<TViewType>> CreateChildWidgets(WidgetViewModel parentWidgetViewModel, TPlatformCreationParameterType platformParameter)
		{
			// A model that does not own children yields nothing, so an inlined model without
			// children drops out of the output.
			if (!(parentWidgetViewModel is IChildOwnerWidgetViewModel childOwnerWidgetViewModel))
				yield break;

			foreach (var childViewModel in childOwnerWidgetViewModel.Children)
			{
				// Children may be inlined themselves, so one child model can yield zero, one or
				// many widgets, all flattened into this sequence.
				var childWidgets = CreateWidgets(childViewModel, platformParameter, true, false);
				foreach (var childWidget in childWidgets)
					yield return childWidget;
			}
		}

		protected abstract ICrossWidgetView<TViewType> CreateWidget(WidgetViewModel childViewModel, TViewType childView);
		protected abstract TViewType CreateView(Type widgetViewType, WidgetViewModel widgetViewModel, TPlatformCreationParameterType platformParameter);

		private void SetChildren(TViewType parentWidgetView, IEnumerable<ICrossWidgetView<TViewType>> children)
		{
			if (parentWidgetView is IChildOwnerWidgetViewBase<TViewType> childOwnerWidgetView && children != null)
				childOwnerWidgetView.SetChildren(children);
		}
	}
}
