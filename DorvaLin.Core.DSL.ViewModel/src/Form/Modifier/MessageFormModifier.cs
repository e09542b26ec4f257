using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <inheritdoc />
	/// <summary>
	///     Adds a message block widget to the top(!) of a form.<br />
	///     Only acts if the form parameters contain a <see cref="MessageFormParameter" /> with a message and optionally a message level.
	/// </summary>
	[FormModifier]
	public class MessageFormModifier : FormModifier
	{
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;

		public MessageFormModifier(IWidgetViewModelFactory widgetViewModelFactory)
		{
			_widgetViewModelFactory = widgetViewModelFactory;
		}


		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// Forms opened without parameters or without a message parameter stay unchanged.
			MessageFormParameter messageFormParameter = formViewModel.Parameters?.GetParameter<MessageFormParameter>();
			if (messageFormParameter == null)
			{
				return;
			}

			MessageBlockDefinition definition = new MessageBlockDefinition
				{
					Level = new ScriptableProperty<MessageBlockLevel>(messageFormParameter.Level),
					Message = new ScriptableProperty<string>(messageFormParameter.Message)
				}
				;

			// A null view model from the factory means no banner is added.
			WidgetViewModel widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, formViewModel);
			if (widgetViewModel == null)
			{
				return;
			}

			// Uses the top-of-form insertion so the banner also appears above fixed content, not
			// only inside a container.
			AddWidgetToFormTop(formViewModel, widgetViewModel);
		}
	}
}
