/*
 * Maps widget full names to definition classes and creates instances on demand. The constructor
 * scans this assembly once for classes assignable to IBaseWidgetDefinition. It records every
 * WidgetDefinitionFullName attribute declared directly on each class. CreateWidgetDefinition looks
 * the name up and instantiates the matching type with its parameterless constructor. It returns
 * null for a null, empty or unknown name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model
{
	public sealed class WidgetDefinitionFactory : IWidgetDefinitionFactory
	{
		private readonly IDictionary<string, Type> _widgetDefinitionMap;

		public WidgetDefinitionFactory()
		{
			_widgetDefinitionMap = new Dictionary<string, Type>();

			ReadWidgetDefinitions();
		}

		private void ReadWidgetDefinitions()
		{
			var widgetDefinitionTypes = LookupWidgetDefinitionTypes();

			foreach (var type in widgetDefinitionTypes)
			{
				// Inherited attributes are ignored, so a subclass is not registered under its
				// parent's names. If two classes declare the same name, the one scanned last wins.
				foreach (var attr in type.GetCustomAttributes<WidgetDefinitionFullNameAttribute>(false))
				{
					_widgetDefinitionMap[attr.FullName] = type.AsType();
				}
			}
		}

		private IEnumerable<TypeInfo> LookupWidgetDefinitionTypes()
		{
			var assembly = GetType().GetTypeInfo().Assembly;
			var baseTypeInfo = typeof(IBaseWidgetDefinition).GetTypeInfo();

			return from t in assembly.DefinedTypes where t.IsClass && baseTypeInfo.IsAssignableFrom(t) select t;
		}

		public IBaseWidgetDefinition CreateWidgetDefinition(String fullName)
		{
			if (String.IsNullOrEmpty(fullName))
				return null;

			var widgetDefinitionType = GetWidgetDefinitionTypeByName(fullName);

			if (widgetDefinitionType == null)
				return null;

			return CreateWidgetDefinitionByType(widgetDefinitionType);
		}

		private Type GetWidgetDefinitionTypeByName(string fullName)
		{
			// The lookup is exact and case-sensitive. An unknown name leaves result null.
			_widgetDefinitionMap.TryGetValue(fullName, out var result);

			return result;
		}

		private IBaseWidgetDefinition CreateWidgetDefinitionByType(Type widgetDefinitionType)
		{
			// The type needs a public parameterless constructor, because Activator.CreateInstance
			// throws otherwise.
			return (IBaseWidgetDefinition) Activator.CreateInstance(widgetDefinitionType);
		}
	}
}
