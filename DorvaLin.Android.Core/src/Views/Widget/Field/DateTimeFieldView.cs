/*
 * Read-only display of a nullable DateTime field. It registers for the read form state and adds
 * nothing beyond passing the context to its base view.
 */
using System;
using Android.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	/// <summary>
	/// Field view for the DateTimeField in ReadOnly state.
	/// </summary>
	[WidgetViewFor(typeof(DateTimeFieldViewModel), DSL.Model.Form.FormState.Read, Framework.Form.FormStyle.Default)]
	public sealed class DateTimeFieldView : BaseFieldReadView<DateTime?, DateTimeFieldViewModel>
	{
		public DateTimeFieldView(Context context)
			: base(context)
		{
		}
	}
}
