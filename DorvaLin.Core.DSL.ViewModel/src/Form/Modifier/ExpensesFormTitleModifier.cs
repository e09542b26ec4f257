using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier;

/// <summary>
/// This form modifier caputures the creation of the expenses forms. If a special expenses form is
/// created and no title is in the form, we set the correct title for the form.
/// </summary>
[FormModifier]
public class ExpensesFormTitleModifier : FormModifier
{
	// Services
	private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
	private readonly ISession _session;
	private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

	/// <summary>
	/// Constructs an instance of the class.
	/// The modifier is only used for the server backend.
	/// </summary>
	/// <param name="objectTypeDefinitionRepository">The object type definition repository.</param>
	/// <param name="session">The session with the user settings.</param>
	/// <param name="inAppDefinitionRepository">The in-app definition repository.</param>
	public ExpensesFormTitleModifier(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ISession session, IInAppDefinitionRepository inAppDefinitionRepository)
	{
		_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
		_session = session;
		_inAppDefinitionRepository = inAppDefinitionRepository;
	}

	/// <inheritdoc />
	public override void OnAfterFormCreated(IFormViewModel formViewModel)
	{
		// Only forms from the expenses app are handled; other apps return immediately.
		if (formViewModel.InAppId != "smartdesign.expenses")
			return;

		// Set title depending on the form
		switch (formViewModel.Definition?.Id)
		{
			// Forms not listed here keep whatever title they were created with.
			case "smartdesign.expenses.LumpSum":
				SetTitleFromExpensesType(formViewModel, _session.Settings.Expenses.LumpSum);
				break;

			case "smartdesign.expenses.PerDiem":
			// Both per diem form variants share the per diem expense type from the user settings.
			case "smartdesign.expenses.PerDiemNew":
				SetTitleFromExpensesType(formViewModel, _session.Settings.Expenses.PerDiem);
				break;

			case "smartdesign.expenses.Receipt":
				SetTitleFromTranslation(formViewModel, "CMD_LBL_NEW_LINKED_EXPENSES_INGROUP");
				break;

			case "smartdesign.expenses.Travel":
				SetTitleFromExpensesType(formViewModel, _session.Settings.Expenses.Travel);
				break;
		}
	}

	/// <summary>
	/// Determines the title of the title widget from the SelectionValueList definition of
	/// the field expenses.gwstype. This links the suggested type value of the list entry with
	/// the given databaseLanguageType value.
	/// </summary>
	/// <param name="formViewModel">The form view model.</param>
	/// <param name="databaseLanguageType">The database language type value.</param>
	private void SetTitleFromExpensesType(IFormViewModel formViewModel, string databaseLanguageType)
	{
		// Try to access field definition
        if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Expenses, out var objectTypeDefinition))
			return;

		// The expense type field must be defined, otherwise no title is set and the form keeps its
		// current caption.
		if (objectTypeDefinition?.Fields == null || !objectTypeDefinition.Fields.TryGetValue(FieldNames.GwsType, out var fieldDefinition))
			return;

		// Determine cost type
		var costType = fieldDefinition?.SuggestedTypes?.FindByDatabaseLanguageTypeValue(databaseLanguageType);

		// Set new title
		SetTitle(formViewModel, costType?.TypeValue);
	}

	/// <summary>
	/// Gets a translated text from definition and sets it as the title.
	/// </summary>
	/// <param name="formViewModel">The form view model.</param>
	/// <param name="translationId">The ID of the translation.</param>
	private void SetTitleFromTranslation(IFormViewModel formViewModel, string translationId)
	{
		// Get translation
		if (!_inAppDefinitionRepository.TryGetInApp(formViewModel.InAppId, out var inAppDefinition))
			return;

		// A missing translation leaves the title unchanged, so the form shows whatever caption it
		// had.
		if (!inAppDefinition.Translations.TryGetValue(translationId, out var title))
			return;

		// Set title
		SetTitle(formViewModel, title);
	}

	/// <summary>
	/// Sets the title of the title widget in the header of the form.
	/// </summary>
	/// <param name="formViewModel">The form view model.</param>
	/// <param name="title">The title that should be displayed in the title widget.</param>
	private void SetTitle(IFormViewModel formViewModel, string title)
	{
		// get the title widget for the header
		var titleViewModel = formViewModel.Header?.FindWidgetByType<TitleViewModel>();
		// check the title widget, update if matching widget found
		if (titleViewModel != null && string.IsNullOrEmpty(titleViewModel.Caption))
		{
			// An existing caption is never overwritten; a title that could not be found leaves an
			// empty caption instead of null.
			titleViewModel.Caption = title ?? string.Empty;
		}
	}
}
