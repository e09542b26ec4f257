/*
 * Edits a nullable decimal through the numeric editable base. It allows both a sign and a decimal
 * separator, and converts between text and value with a decimal field converter.
 */
using Android.Content;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
	/// <summary>
	/// Field view for the decimal in edit mode.
	/// </summary>
	[WidgetViewFor(typeof(DecimalFieldViewModel), DSL.Model.Form.FormState.Edit, Framework.Form.FormStyle.Default)]
	public class DecimalFieldEditView : NumericEditableFieldEditView<decimal?, DecimalFieldViewModel>
	{
		protected override bool SignAllowed { get { return true; } }

		protected override bool DecimalSeparatorAllowed { get { return true; } }

		protected override IFieldConverter<decimal?> FieldConverter { get; }

		public DecimalFieldEditView(Context context)
			: base(context)
		{
			// Built through the IOC container once per view. The property has no setter, so it is
			// kept for the view's lifetime.
			FieldConverter = IOC.Construct<DecimalFieldConverter>();
		}
	}
}
