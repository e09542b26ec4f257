/*
 * Sets defaults for a new expense according to the type chosen beforehand through SetType. If
 * SetType has not been called, _expensesType keeps the enum's default value. The basic type id and
 * the owner's display name are set first, through CheckRightAndSetValue. A per-type helper then
 * fills in dates and flags.
 */
using System.Linq;
using DorvaLin.Core.Base.Session;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	public class TortaVelExpensesObjectInitializer : ObjectTypeInitializerBase, IExpensesObjectTypeInitializer
	{
		private readonly ISession _session;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		/// <summary>
		/// Mutable state set by SetType. An instance uses whichever type was set most recently.
		/// </summary>
		private ExpensesType _expensesType;

		public TortaVelExpensesObjectInitializer(ISession session, IDateTimeInfoProvider dateTimeInfoProvider)
		{
			_session = session;
			_dateTimeInfoProvider = dateTimeInfoProvider;
		}

		public void SetType(ExpensesType type)
		{
			_expensesType = type;
		}

		protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
		{
			coreDataObject[FieldNames.Expenses.BasicType].CheckRightAndSetValue(ExpensesUtilOpen.GetExpensesTypeId(_expensesType));
			coreDataObject[FieldNames.Expenses.ItdUserName].CheckRightAndSetValue(_session.Owner.DisplayName);

			// An expense type not listed here receives only the two fields set above.
			switch (_expensesType)
			{
				case ExpensesType.LumpSum:
					SetDefaultValuesForLumpSumExpense(coreDataObject);
					break;
				case ExpensesType.PerDiem:
					SetDefaultValuesForPerDiemExpense(coreDataObject);
					break;
				case ExpensesType.Receipt:
					SetDefaultValuesForReceiptExpense(coreDataObject);
					break;
				case ExpensesType.Travel:
					SetDefaultValuesForTravelExpense(coreDataObject);
					break;
			}
		}

		private void SetDefaultValuesForLumpSumExpense(ICoreDataObject coreDataObject)
		{
			coreDataObject[FieldNames.Expenses.Date].CheckRightAndSetValue(_dateTimeInfoProvider.Now);
		}

		private void SetDefaultValuesForPerDiemExpense(ICoreDataObject coreDataObject)
		{
			// Today is read once, so the start and end use the same base date. A start on day D
			// gives an end on D + 1.
			var today = _dateTimeInfoProvider.Today;

			coreDataObject[FieldNames.Expenses.Start].CheckRightAndSetValue(today);
			coreDataObject[FieldNames.Expenses.End].CheckRightAndSetValue(today.AddDays(1));
			coreDataObject[FieldNames.Expenses.OvernightStay].CheckRightAndSetValue(false);
		}

		private void SetDefaultValuesForReceiptExpense(ICoreDataObject coreDataObject)
		{
			coreDataObject[FieldNames.Expenses.Date].CheckRightAndSetValue(_dateTimeInfoProvider.Now);
			
			var vatRateField = coreDataObject[FieldNames.Expenses.VatRate];
			// When the VAT rate field right is below Full, the VAT rate is left untouched, but the
			// date above has already been set.
			if (vatRateField.Right < FieldRight.Full)
			{
				return;
			}

			var vatRate = vatRateField.GetValue<DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue>();
			// If the field holds a suggested value, its first possible value is selected. When
			// there are no possible values, FirstOrDefault passes null to Set.
			vatRate?.Set(vatRate.PossibleValues.FirstOrDefault());
		}

		private void SetDefaultValuesForTravelExpense(ICoreDataObject coreDataObject)
		{
			// A travel expense is dated now and marked as not private.
			coreDataObject[FieldNames.Expenses.Date].CheckRightAndSetValue(_dateTimeInfoProvider.Now);

			coreDataObject[FieldNames.Expenses.Private].CheckRightAndSetValue(false);
		}
	}
}
