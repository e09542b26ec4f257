/*
 * Read-only display of a nullable decimal duration field. It registers for the read form state and
 * has no behaviour beyond its base read view.
 */
using Android.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	/// <summary>
	/// Field view for the DurationField read.
	/// </summary>
	[WidgetViewFor(typeof(DurationFieldViewModel), DSL.Model.Form.FormState.Read, Framework.Form.FormStyle.Default)]
	public class DurationFieldView : BaseFieldReadView<decimal?, DurationFieldViewModel>
	{
		public DurationFieldView(Context context)
			: base(context)
		{
		}
	}
}
