/*
 * Marks a class as a view type selector for a view model type, state and style. The factory
 * creates the selector on first use and keeps it in Selector.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.View
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class WidgetViewTypeSelectorAttribute : WidgetViewAttributeBase
	{
		internal IWidgetViewTypeSelector Selector { get; set; }

		public WidgetViewTypeSelectorAttribute(Type widgetViewModelType,
			FormState formState = FormState.Read,
			FormStyle formStyle = FormStyle.Default)
			: base(widgetViewModelType, formState, formStyle)
		{
		}
	}
}
