/*
 * Keeps the fields of an expense record consistent during editing by handing a fixed set of rules
 * to the consistency listener base class. Each nested rule names the fields it reacts to
 * (SourceFieldNames), the field or fields it writes, a gate in ShallSetValue and a value from
 * DeriveValue. Receipt rules convert between gross and net costs using the VAT rate. Travel rules
 * tie the odometer start, end and distance together, price the distance, and clear the vehicle for
 * private trips. Other rules keep the start and end dates in order, and the type-specific rules
 * share GetExpensesType to read the basic type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
  [CoreDataObjectListener("ITDEXPENSES", Backend = XrmBackend.Open, EditingOnly = true)]
  public class ExpensesConsistencyRuleListenerOpen : ConsistencyRuleListener
  {
    /// <summary>
    /// Builds new rule instances on every call and never consults the object type definition, so
    /// the same eleven rules come back for any definition.
    /// </summary>
    protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
    {
      yield return new ReceiptExpensesTaxComputationConsistencyRule();
      yield return new TravelExpensesOdoMeterCountConsistencyRule();
      yield return new TravelExpensesDestinationOdoMeterConsistencyRule();
      yield return new TravelExpensesStartLowerDestinationConsistencyRule();
      yield return new TravelExpensesNoPrivateVehicleConsistencyRule();
      yield return new TravelExpensesNetCostConsistencyRule();
      yield return new TravelExpensesTurnoverConsistencyRule();
      yield return new ExpensesEndDateStartDateConsistencyRule();
      // The same empty-date rule class is instantiated once for each date field: Date, Start and
      // End.
      yield return new DateNotEmptyConsistencyRule(FieldNames.Expenses.Date);
      yield return new DateNotEmptyConsistencyRule(FieldNames.Expenses.Start);
      yield return new DateNotEmptyConsistencyRule(FieldNames.Expenses.End);
    }

    /// <summary>
    /// Returns null when the basic type text is null or empty, so every rule that checks for
    /// Receipt or Travel fails its gate; otherwise ExpensesUtilOpen maps the text.
    /// </summary>
    private static ExpensesType? GetExpensesType(IValueDerivationContext context)
    {
      string expensesTypeString = context.GetValue<string>(FieldNames.Expenses.BasicType);
      if (String.IsNullOrEmpty(expensesTypeString))
      {
        return null;
      }
      return ExpensesUtilOpen.GetExpensesType(expensesTypeString);
    }

    /// <summary>
    /// Converts between gross and net costs for receipts in both directions. ShallSetValue skips
    /// the field just edited, so editing gross rewrites net and editing net rewrites gross. A VAT
    /// rate change lets both targets through, but gross is returned unchanged and only net is
    /// recomputed from it.
    /// </summary>
    private class ReceiptExpensesTaxComputationConsistencyRule : MultiDerivedValueConsistencyRule
    {
      protected override bool ShallSetValue(FieldName targetFieldName, IValueDerivationContext context)
      {
        return targetFieldName != context.SourceFieldName && GetExpensesType(context) == ExpensesType.Receipt;
      }

      protected override object DeriveValue(FieldName targetFieldName, IValueDerivationContext context)
      {
        ISuggestedValue vatRateSuggestedValue = context.GetValue<ISuggestedValue>(FieldNames.Expenses.VatRate);
        // The rate is read from the display value of the first entry of the suggested VAT value. A
        // missing entry or unparsable text leaves the rate at zero, which makes gross and net
        // equal.
        string taxRateString = vatRateSuggestedValue?.Values.FirstOrDefault()?.GetDisplayValue<string>();
        decimal taxRate;
        if (!TryParseTaxRate(taxRateString, out taxRate)) taxRate = 0.0m;
        if (targetFieldName == FieldNames.Expenses.GrossCosts)
        {
          if (context.SourceFieldName == FieldNames.Expenses.VatRate)
          {
            return context.GetValue<decimal?>(FieldNames.Expenses.GrossCosts) ?? 0;
          }
          decimal nc = context.GetValue<decimal?>(FieldNames.Expenses.NetCosts) ?? 0;
          return CalculateGrossCostsFromNetCosts(nc, taxRate);
        }
        else if (targetFieldName == FieldNames.Expenses.NetCosts)
        {
          decimal gc = context.GetValue<decimal?>(FieldNames.Expenses.GrossCosts) ?? 0;
          return CalculateNetCostsFromGrossCosts(gc, taxRate);
        }
        else
        {
          return null;
        }
      }

      /// <summary>
      /// Uses only the leading number of the text, so "7,5 %" yields 7.5: the regex matches "7,5",
      /// the comma becomes a dot, and the invariant culture parses it. Text that does not start
      /// with a digit fails and leaves the value at 0.
      /// </summary>
      private bool TryParseTaxRate(string taxRate, out decimal value)
      {
        value = 0.0m;
        if (String.IsNullOrEmpty(taxRate))
        {
          return false;
        }
        Match match = DecimalRegex.Match(taxRate);
        return match.Success &&
               Decimal.TryParse(match.Value.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture,
                                out value);
      }

      /// <summary>
      /// With net 100 and rate 19 the factor is 1.19 and gross is 119.00. A zero net returns 0 at
      /// once, and a zero rate returns the net unchanged.
      /// </summary>
      private object CalculateGrossCostsFromNetCosts(decimal netCosts, decimal taxRate)
      {
        if (netCosts == decimal.Zero)
        {
          return 0;
        }
        if (taxRate == decimal.Zero)
        {
          return netCosts;
        }
        return Math.Round(netCosts * GetTaxFactor(taxRate), 2, MidpointRounding.AwayFromZero);
      }

      /// <summary>
      /// Inverse of the gross calculation, rounded to cents away from zero: gross 100 at rate 19
      /// gives 84.0336…, stored as 84.03. Converting 84.03 back gives 99.9957, which rounds to
      /// 100.00.
      /// </summary>
      private object CalculateNetCostsFromGrossCosts(decimal grossCosts, decimal taxRate)
      {
        if (grossCosts == decimal.Zero)
        {
          return 0;
        }
        if (taxRate == decimal.Zero)
        {
          return grossCosts;
        }
        return Math.Round(grossCosts/GetTaxFactor(taxRate), 2,
                          MidpointRounding.AwayFromZero);
      }

      /// <summary>
      /// Turns a percentage into a multiplier after rounding the fraction to five places, so 19
      /// gives 1.19 and 7.5 gives 1.075.
      /// </summary>
      private decimal GetTaxFactor(decimal taxRate)
      {
        return Decimal.One + Math.Round(taxRate / 100m, 5, MidpointRounding.AwayFromZero);
      }

      protected override IEnumerable<FieldName> TargetFieldNames { get; } = new[]
        {
          FieldNames.Expenses.GrossCosts, FieldNames.Expenses.NetCosts
        };

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.GrossCosts,
          FieldNames.Expenses.NetCosts,
          FieldNames.Expenses.VatRate,
          FieldNames.Expenses.BasicType
        };
      /// <summary>
      /// Anchored only at the start, so trailing text such as a percent sign is ignored; a dot or a
      /// comma may separate the decimals.
      /// </summary>
      private static readonly Regex DecimalRegex = new Regex("^\\d+(([.,])\\d+)?");
    }

    /// <summary>
    /// Derives the distance from the odometer readings of a travel expense. Start 1000 and end 1250
    /// give 250, and an end below the start gives 0. Without a start reading, the end reading
    /// itself becomes the count.
    /// </summary>
    private class TravelExpensesOdoMeterCountConsistencyRule : DerivedValueConsistencyRule<int?>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.CountKm;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        return GetExpensesType(context) == ExpensesType.Travel;
      }

      protected override int? DeriveValue(IValueDerivationContext context)
      {
        int? odoMeterStart = context.GetValue<int?>(FieldNames.Expenses.CountKmStart);
        int? odoMeterEnd = context.GetValue<int?>(FieldNames.Expenses.CountKmEnd);
        if (odoMeterStart.HasValue && odoMeterEnd.HasValue)
        {
          return Math.Max(odoMeterEnd.Value - odoMeterStart.Value, 0);
        }
        return odoMeterEnd;
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        { FieldNames.Expenses.CountKmEnd, FieldNames.Expenses.BasicType };
    }

    /// <summary>
    /// Works in the opposite direction: the end reading is start plus distance, so 1000 + 250 gives
    /// 1250. A missing start counts as 0, making the end equal to the distance, and a missing
    /// distance yields null.
    /// </summary>
    private class TravelExpensesDestinationOdoMeterConsistencyRule : DerivedValueConsistencyRule<int?>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.CountKmEnd;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        return GetExpensesType(context) == ExpensesType.Travel;
      }

      protected override int? DeriveValue(IValueDerivationContext context)
      {
        int? odoMeterDifference = context.GetValue<int?>(FieldNames.Expenses.CountKm);
        int odoMeterStart = context.GetValue<int?>(FieldNames.Expenses.CountKmStart) ?? 0;
        return odoMeterDifference.HasValue ? odoMeterStart + odoMeterDifference.Value : (int?) null;
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.CountKmStart,
          FieldNames.Expenses.CountKm,
          FieldNames.Expenses.BasicType
        };
    }

    /// <summary>
    /// Pulls the start reading down to the end reading when it lies above it, for travel only, so
    /// start 1300 with end 1250 becomes 1250. Nothing changes when either reading is missing.
    /// </summary>
    private class TravelExpensesStartLowerDestinationConsistencyRule : DerivedValueConsistencyRule<int?>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.CountKmStart;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        if (GetExpensesType(context) != ExpensesType.Travel)
        {
          return false;
        }
        int? odoMeterStart = context.GetValue<int?>(FieldNames.Expenses.CountKmStart);
        int? odoMeterEnd = context.GetValue<int?>(FieldNames.Expenses.CountKmEnd);
        return odoMeterStart.HasValue && odoMeterEnd.HasValue && odoMeterStart.Value > odoMeterEnd.Value;
      }

      protected override int? DeriveValue(IValueDerivationContext context)
      {
        return context.GetValue<int?>(FieldNames.Expenses.CountKmEnd);
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.CountKmEnd, FieldNames.Expenses.BasicType
        };
    }

    /// <summary>
    /// Computes the internal trip cost as the internal price per km times the distance, rounded to
    /// cents, so 0.30 × 250 gives 75.00. A missing price or distance counts as 0, giving 0.00
    /// rather than null.
    /// </summary>
    private class TravelExpensesNetCostConsistencyRule : DerivedValueConsistencyRule<decimal?>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.NetCosts;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        return GetExpensesType(context) == ExpensesType.Travel;
      }

      protected override decimal? DeriveValue(IValueDerivationContext context)
      {
        decimal priceKm = context.GetValue<decimal?>(FieldNames.Expenses.PriceKmInternal) ?? 0;
        int km = context.GetValue<int?>(FieldNames.Expenses.CountKm) ?? 0;
        return Math.Round(priceKm*km, 2, MidpointRounding.AwayFromZero);
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.CountKm,
          FieldNames.Expenses.PriceKmInternal,
          FieldNames.Expenses.BasicType
        };
    }

    /// <summary>
    /// Builds the billed revenue like the net cost, but from the external price per km and the
    /// billing count instead of the driven distance.
    /// </summary>
    private class TravelExpensesTurnoverConsistencyRule : DerivedValueConsistencyRule<decimal?>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.Revenue;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        return GetExpensesType(context) == ExpensesType.Travel;
      }

      protected override decimal? DeriveValue(IValueDerivationContext context)
      {
        decimal priceKm = context.GetValue<decimal?>(FieldNames.Expenses.PriceKmExternal) ?? 0;
        int km = context.GetValue<int?>(FieldNames.Expenses.BillingCount) ?? 0;
        return Math.Round(priceKm*km, 2, MidpointRounding.AwayFromZero);
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.BillingCount,
          FieldNames.Expenses.PriceKmExternal,
          FieldNames.Expenses.BasicType
        };
    }

    /// <summary>
    /// Clears the vehicle of a travel expense marked private by deriving null; a missing Private
    /// flag counts as false and leaves the vehicle alone.
    /// </summary>
    private class TravelExpensesNoPrivateVehicleConsistencyRule : DerivedValueConsistencyRule<string>
    {
      protected override FieldName TargetFieldName => FieldNames.Expenses.Vehicle;

      protected override bool ShallSetValue(IValueDerivationContext context)
      {
        if (GetExpensesType(context) != ExpensesType.Travel)
        {
          return false;
        }
        bool privateUse = context.GetValue<bool?>(FieldNames.Expenses.Private) ?? false;
        return privateUse;
      }

      protected override string DeriveValue(IValueDerivationContext context)
      {
        return null;
      }

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.Private, FieldNames.Expenses.BasicType
        };
    }

    /// <summary>
    /// Keeps start no later than end for any expense type. When an edit puts start after end, the
    /// field that was not edited takes the edited value: moving start past end drags end along, and
    /// moving end before start pulls start back.
    /// </summary>
    private class ExpensesEndDateStartDateConsistencyRule : MultiDerivedValueConsistencyRule
    {
      protected override bool ShallSetValue(FieldName targetFieldName, IValueDerivationContext context)
      {
        if (targetFieldName == context.SourceFieldName)
        {
          return false;
        }
        DateTime? start = context.GetValue<DateTime?>(FieldNames.Expenses.Start);
        DateTime? end = context.GetValue<DateTime?>(FieldNames.Expenses.End);
        return start.HasValue && end.HasValue && start.Value > end.Value;
      }

      protected override object DeriveValue(FieldName targetFieldName, IValueDerivationContext context)
      {
        return context.GetValue<DateTime?>(context.SourceFieldName);
      }

      protected override IEnumerable<FieldName> TargetFieldNames { get; } = new[]
        {
          FieldNames.Expenses.Start, FieldNames.Expenses.End
        };

      protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
        {
          FieldNames.Expenses.Start, FieldNames.Expenses.End
        };
    }
  }
}
