/*
 * Finds the view type registered for a view model type, form state and form style, using
 * fallbacks. Edit falls back to Read, and Content style falls back to Default style. If the model
 * type has no entry, the same search runs once for the base type named by its
 * UseAssociatedViewForAllSubclassesOf attribute.
 */
using System;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.View
{
	public class WidgetViewTypeCache : MultipleTypeCache<Type, WidgetViewAttributeBase>
	{
		public WidgetViewTypeCache(Assembly assembly) : base(assembly)
		{
		}

		public TypeCacheEntry<WidgetViewAttributeBase> FindViewTypeEntry(Type viewModelType,
			FormState formState,
			FormStyle formStyle)
		{
			var entry = FindExactViewTypeEntry(viewModelType, formState, formStyle);
			if (entry != null)
				return entry;

			var baseViewModelType = FindMatchingBaseViewModelType(viewModelType);
			return baseViewModelType == null ? null : FindExactViewTypeEntry(baseViewModelType, formState, formStyle);
		}

		private TypeCacheEntry<WidgetViewAttributeBase> FindExactViewTypeEntry(Type viewModelType,
			FormState formState,
			FormStyle formStyle)
		{
			// Only Edit has its own pass; every other state is looked up as Read.
			if (formState == FormState.Edit)
			{
				var viewTypeEntry = FindViewTypeEntryForState(viewModelType, formState, formStyle);
				if (viewTypeEntry != null)
					return viewTypeEntry;
			}

			var viewTypeEntryForView = FindViewTypeEntryForState(viewModelType, FormState.Read, formStyle);
			return viewTypeEntryForView;
		}

		private TypeCacheEntry<WidgetViewAttributeBase> FindViewTypeEntryForState(Type viewModelType,
			FormState formState,
			FormStyle formStyle)
		{
			// Example: Edit with Content tries Edit/Content, Edit/Default, Read/Content and then
			// Read/Default, in that order.
			if (formStyle == FormStyle.Content)
			{
				var contentViewAttribute = GetCacheEntry(viewModelType,
					attribute => attribute.FormState == formState && attribute.FormStyle == formStyle);
				if (contentViewAttribute != null)
					return contentViewAttribute;
			}

			return GetCacheEntry(viewModelType,
				attribute => attribute.FormState == formState && attribute.FormStyle == FormStyle.Default);
		}

		private Type FindMatchingBaseViewModelType(Type widgetViewModelType)
		{
			// The attribute is searched with inheritance, so it can sit on an ancestor class. When
			// it names the model type itself, the exact search has already failed, so null is
			// returned.
			var associationAttribute = widgetViewModelType.GetTypeInfo()
				.GetCustomAttributes<UseAssociatedViewForAllSubclassesOfAttribute>(true)
				.FirstOrDefault();

			if (associationAttribute == null || associationAttribute.ViewModelType == widgetViewModelType)
				return null;

			return associationAttribute.ViewModelType;
		}
	}
}
