/*
 * Supplies the caption of a label widget. Initialize takes it from a LabelParameter passed to the
 * owning form, else from the widget definition, else uses an empty string, so a form parameter
 * overrides the definition.
 */
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
	public class LabelParameter : IFormParameter
	{
		public string Caption { get; }

		public LabelParameter(string caption)
		{
			Caption = caption;
		}
	}

	public class LabelViewModel
		: WidgetViewModel<ILabelDefinition>
	{
		#region properties

		public string Caption
		{
			get;
			set;
		}

		#endregion

		#region methods

		public override void Initialize()
		{
			base.Initialize();

			var paramCaption = OwnerForm.Parameters.GetParameter<LabelParameter>()?.Caption;
			Caption = paramCaption ?? Definition?.Caption ?? string.Empty;
		}

		#endregion
	}
}
