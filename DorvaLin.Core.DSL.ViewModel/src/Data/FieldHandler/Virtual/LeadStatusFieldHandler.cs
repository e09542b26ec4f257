/*
 * Shows the Lead status as a disabled, single-choice field whose value is derived from the lead's
 * collect, qualify and convert flags. When the field definition is extended, four status labels
 * are built in a fixed order: new, entered, qualified, converted. Each label comes from the app's
 * in-app translations, with resource strings as fallback. Reading maps the flags to an index into
 * that list and returns the label at that index, so the label order and the index constants must
 * stay aligned. Writing hands the text on as the database value.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  [VirtualFieldHandler]
  public class LeadStatusFieldHandler
      : DatabaseReplacingFieldHandler<string>
  {
    /// <summary>
    /// These are the positions of the labels yielded by GetLeadStatuses; each constant must match
    /// the yield order there.
    /// </summary>
    private const int LEAD_STATUS_NEW = 0;
    private const int LEAD_STATUS_ENTERED = 1;
    private const int LEAD_STATUS_QUALIFIED = 2;
    private const int LEAD_STATUS_CONVERTED = 3;

    private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.Lead;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return FieldNames.Lead.Status;
      }
    }

    public override FieldInputState? InputStateOverride
    {
      get
      {
        return FieldInputState.Disabled;
      }
    }

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        FieldNames.Lead.IsCollect,
        FieldNames.Lead.IsConvert,
        FieldNames.Lead.IsQualify);

    public LeadStatusFieldHandler(IInAppDefinitionRepository inAppDefinitionRepository)
    {
      _inAppDefinitionRepository = inAppDefinitionRepository;
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      var leadStatuses = GetLeadStatuses(objectTypeDefinition.AppId)
        .Select(status => new PossibleValue(status));
      fieldDefinition.PossibleValues = new PossibleValues(leadStatuses);
      fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
    }

    #region get value
    protected override string GetValue(IFieldHandlerField field)
    {
      // Without the labels added in ExtendFieldDefinition no status can be looked up, so an empty
      // string is returned.
      if (field.Definition.PossibleValues == null)
      {
        return string.Empty;
      }

      // The flags are checked from the most advanced stage down. A lead with both IsConvert and
      // IsQualify set therefore shows the converted label at index 3.
      if (field.DependentFields.GetValue<bool>(FieldNames.Lead.IsConvert))
      {
        return field.Definition.PossibleValues.GetByIndex(LEAD_STATUS_CONVERTED).GetDisplayValue<string>();
      }

      if (field.DependentFields.GetValue<bool>(FieldNames.Lead.IsQualify))
      {
        return field.Definition.PossibleValues.GetByIndex(LEAD_STATUS_QUALIFIED).GetDisplayValue<string>();
      }

      if (field.DependentFields.GetValue<bool>(FieldNames.Lead.IsCollect))
      {
        return field.Definition.PossibleValues.GetByIndex(LEAD_STATUS_ENTERED).GetDisplayValue<string>();
      }

      return field.Definition.PossibleValues.GetByIndex(LEAD_STATUS_NEW).GetDisplayValue<string>();
    }

    private IEnumerable<string> GetLeadStatuses(string appId)
    {
      // [EGISDEV-41160] Using Inappdef to return Translated Possible Values
      InAppDefinition inAppDefinition;
      // A failed lookup forces null, so every translation check below falls back to its resource
      // string.
      if (!_inAppDefinitionRepository.TryGetInApp(appId, out inAppDefinition))
      {
        inAppDefinition = null;
      }

      string successor;

      // Each label prefers the translation under its key. It uses the resource string when there
      // is no in-app definition, no translation table, or no entry for the key.
      successor = inAppDefinition?.Translations != null && inAppDefinition.Translations.TryGetValue("LEAD_STATUS_NEW", out successor)
        ? successor : Strings.LeadStatusSuggestionValueNew;
      yield return successor;
      successor = inAppDefinition?.Translations != null && inAppDefinition.Translations.TryGetValue("LEAD_STATUS_ENTERED", out successor)
        ? successor : Strings.LeadStatusSuggestionValueEntered;
      yield return successor;
      successor = inAppDefinition?.Translations != null && inAppDefinition.Translations.TryGetValue("LEAD_STATUS_QUALIFIED", out successor)
        ? successor : Strings.LeadStatusSuggestionValueQualified;
      yield return successor;
      successor = inAppDefinition?.Translations != null && inAppDefinition.Translations.TryGetValue("LEAD_STATUS_CONVERTED", out successor)
        ? successor : Strings.LeadStatusSuggestionValueConverted;
      yield return successor;
    }
    #endregion

    #region set value
    protected override void SetValue(IFieldHandlerField field, string value)
    {
      SetDatabaseValue(field, value, false);
    }
    #endregion
  }
}
