/*
 * Marks a view class as the view for a view model type in a given form state and style. Several
 * can be placed on one class, and the defaults are Read and Default.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.View
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class WidgetViewForAttribute : WidgetViewAttributeBase
	{
		public WidgetViewForAttribute(Type widgetViewModelType,
			FormState formState = FormState.Read,
			FormStyle formStyle = FormStyle.Default)
			: base(widgetViewModelType, formState, formStyle)
		{
		}
	}
}
