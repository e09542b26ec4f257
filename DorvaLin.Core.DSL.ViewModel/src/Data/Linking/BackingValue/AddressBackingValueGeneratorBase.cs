/*
 * Builds display text for links that point to address records, from the target's name, title and
 * company fields. GenerateContactValue is the entry point for derived generators. It asks
 * GenerateFullName for the person part and appends the company name after a comma.
 * GenerateFullName picks one of three name layouts depending on which of first and last name are
 * filled. It drops the title when the link field is one of the opportunity fields in
 * OpportunityLinkFieldNames.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
  using System.Collections.Generic;
  using System.Linq;

  using VelreRa.Util;

  using DorvaLin.Core.DSL.Model.Data;
  using DorvaLin.Core.Framework.Data;
  using DorvaLin.Core.Framework.Data.Linking.BackingValue;

  using LorleRix.DomainEntity;

  /// <summary>
  /// Base class for the backing value generators related to the address type
  /// </summary>
  public abstract class AddressBackingValueGeneratorBase : CustomBackingValueGeneratorBase
  {
    #region Static Fields

    /// <summary>
    /// Link fields for which the full name is built without the title; matched against the field
    /// name of the link definition.
    /// </summary>
    private static readonly HashSet<FieldName> OpportunityLinkFieldNames = new HashSet<FieldName>
                                                                             {
                                                                               (FieldName)"ACCOUNTINFORMATION",
                                                                               (FieldName)"VENDOR1",
                                                                               (FieldName)"VENDOR2",
                                                                               (FieldName)"VENDOR3"
                                                                             };

    #endregion

    #region Methods

    /// <summary>
    /// A null linkFieldDefinition passes a null field name, which is not in the opportunity set, so
    /// the title is kept.
    /// </summary>
    protected string GenerateContactValue(ICoreDataObject targetCoreDataObject, IFieldDefinition linkFieldDefinition)
    {
      string fullname = GenerateFullName(targetCoreDataObject, linkFieldDefinition?.FieldName);
      string companyName = targetCoreDataObject[FieldNames.Address.CompanyName].GetValue<string>();

      return StringUtil.Join(", ", fullname, companyName);
    }

    private string GenerateFullName(ICoreDataObject targetDataObject, FieldName fieldName)
    {
      string addressTerm = targetDataObject[FieldNames.Address.AddressTerm]?.GetValue<string>()?.Trim();
      string title = IsOpportunityLinkField(fieldName) ? null : GenerateTitle(targetDataObject);
      string christianName = targetDataObject[FieldNames.Address.ChristianName]?.GetValue<string>()?.Trim();
      string namePrefix = targetDataObject[FieldNames.Address.NamePrefix]?.GetValue<string>()?.Trim();
      string lastname = targetDataObject[FieldNames.Address.Name]?.GetValue<string>()?.Trim();

      string value;
      // Last name only: the address term leads, and the title, name prefix and last name follow in
      // that order.
      if (string.IsNullOrEmpty(christianName) && !string.IsNullOrEmpty(lastname))
      {
        value = StringUtil.Join(" ", addressTerm, title, namePrefix, lastname);
      }
      else if (!string.IsNullOrEmpty(christianName) && !string.IsNullOrEmpty(lastname))
      {
        // First and last name both present: the title, first name, name prefix and last name are
        // passed, and the address term is left out.
        value = StringUtil.Join(" ", title, christianName, namePrefix, lastname);
      }
      else
      {
        // With no last name only the first name is used, even if the title or prefix is set; null
        // becomes an empty string.
        value = christianName ?? string.Empty;
      }

      return value;
    }

    private string GenerateTitle(ICoreDataObject targetDataObject)
    {
      string title = targetDataObject[FieldNames.Address.Title].GetValue<string>();
      if (string.IsNullOrEmpty(title))
      {
        return null;
      }

      // A comma-separated title such as "Dr., Prof." is split and trimmed to "Dr." and "Prof.",
      // which are then joined with a space.
      IEnumerable<string> titleParts = title.Split(',').Select(titlePart => titlePart.Trim());
      return StringUtil.Join(" ", titleParts);
    }

    private bool IsOpportunityLinkField(FieldName fieldName)
    {
      return OpportunityLinkFieldNames.Contains(fieldName);
    }

    #endregion
  }
}
