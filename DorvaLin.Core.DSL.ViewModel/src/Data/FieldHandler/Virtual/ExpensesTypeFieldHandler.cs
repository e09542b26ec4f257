/*
 * Translates between the GwsType field of Expenses and an expenses type id. Reading classifies the
 * stored GwsType as per diem, travel, lump sum or receipt by comparing it with the suggested type
 * that the session's expenses settings assign to each kind. Writing goes the other way: it looks
 * up the suggested type for the chosen kind and stores its type value in GwsType. Both directions
 * share one lookup helper, whose results are kept per expenses type in a session-aware cache.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// Provides the <see cref="ExpensesType"/> as a type id string.
  /// </summary>
  [VirtualFieldHandler]
  public class ExpensesTypeFieldHandler
      : VirtualFieldHandler<string>
  {
    private readonly ISession _session;
    /// <summary>
    /// Keyed by expenses type only, so the first suggested type computed for a kind is reused for
    /// every later lookup of that kind.
    /// </summary>
    private readonly SessionAwareKeyValueCache<ExpensesType, SuggestedType> _expensesTypeCache;
    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.Expenses;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return FieldNames.Expenses.ExpensesType;
      }
    }

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        FieldNames.GwsType);

    public ExpensesTypeFieldHandler(ISession session, ISessionAwareCacheManager sessionAwareCacheManager)
    {
      _session = session;
      _expensesTypeCache = new SessionAwareKeyValueCache<ExpensesType, SuggestedType>(sessionAwareCacheManager);
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
    }

    #region get value
    protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      return ExpensesUtilGw.GetExpensesTypeId(GetExpensesType(dependentFields));
    }

    private ExpensesType GetExpensesType(IDependentFields dependentFields)
    {
      var gwsTypeDefinition = dependentFields.GetDefinition(FieldNames.GwsType);
      var gwsType = dependentFields.GetValue<string>(FieldNames.GwsType);
      // A missing or empty GwsType counts as a receipt. The special kinds are then tried in a
      // fixed order (PerDiem, Travel, LumpSum) and the first match wins, with Receipt as the
      // fallback when none matches.
      if (string.IsNullOrEmpty(gwsType))
      {
        return ExpensesType.Receipt;
      }
      else if (IsSpecialExpensesType(gwsType, gwsTypeDefinition, ExpensesType.PerDiem))
      {
        return ExpensesType.PerDiem;
      }
      else if (IsSpecialExpensesType(gwsType, gwsTypeDefinition, ExpensesType.Travel))
      {
        return ExpensesType.Travel;
      }
      else if (IsSpecialExpensesType(gwsType, gwsTypeDefinition, ExpensesType.LumpSum))
      {
        return ExpensesType.LumpSum;
      }

      return ExpensesType.Receipt;
    }

    private bool IsSpecialExpensesType(string gwsType, IFieldDefinition gwsTypeDefinition, ExpensesType expensesType)
    {
      var specialSuggestedType = GetSuggestedTypeForExpensesType(gwsTypeDefinition, expensesType);
      // The comparison ignores case, so a GwsType of "abc" matches a suggested value "ABC". A
      // missing suggestion compares against null and so never matches the non-empty GwsType that
      // reaches this point.
      return string.Equals(gwsType, specialSuggestedType?.TypeValue, System.StringComparison.OrdinalIgnoreCase);
    }
    #endregion

    #region set value
    protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
    {
      var gwsTypeDefinition = dependentFields.GetDefinition(FieldNames.GwsType);
      var expensesType = ExpensesUtilGw.GetExpensesType(value);
      var suggestedType = GetSuggestedTypeForExpensesType(gwsTypeDefinition, expensesType);
      // When no suggested type exists for the chosen kind, GwsType is left unchanged rather than
      // cleared.
      if (suggestedType != null)
      {
        dependentFields.SetValue<string>(FieldNames.GwsType, suggestedType.TypeValue);
      }
    }

    private SuggestedType GetSuggestedTypeForExpensesType(IFieldDefinition gwsTypeDefinition, ExpensesType expensesType)
    {
      SuggestedType suggestedType;
      if (_expensesTypeCache.TryGetValue(expensesType, out suggestedType))
      {
        return suggestedType;
      }

      suggestedType = ExpensesUtilGw.GetGwsTypeForExpensesType(_session.Settings.Expenses, gwsTypeDefinition.SuggestedTypes, expensesType);
      _expensesTypeCache[expensesType] = suggestedType;
      return suggestedType;
    }
    #endregion
  }
}
