using Android.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	/// <summary>
	/// Field view for the decimal in ReadOnly state.
	/// </summary>
	[WidgetViewFor(typeof(DecimalFieldViewModel), DSL.Model.Form.FormState.Read, Framework.Form.FormStyle.Default)]
	public sealed class DecimalFieldView : BaseFieldReadView<decimal?, DecimalFieldViewModel>
	{
		/// <summary>
		/// The read-only decimal adds no behaviour; formatting is left to the base read view.
		/// </summary>
		public DecimalFieldView(Context context)
			: base(context)
		{
		}
	}
}
