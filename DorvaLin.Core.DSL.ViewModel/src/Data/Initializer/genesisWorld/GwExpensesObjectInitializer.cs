/*
 * Fills in the starting field values of a new expense data object, for the expense kind chosen
 * beforehand through SetType. SetDefaultValuesAsync first writes the type id. It then applies the
 * defaults shared by every kind, and after that the values taken from the direct ancestor and from
 * the project ancestor in the project management hierarchy. Last it branches into the helpers for
 * receipt, lump sum, travel or per diem expenses. Most writes go through the base class's
 * CheckRightAndSetValue. Session settings supply per-kilometre prices, the car, the country and
 * the per diem calculation mode, and the backend supplies the last odometer reading for travel
 * expenses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwExpensesObjectInitializer : ObjectTypeInitializerBase, IExpensesObjectTypeInitializer, IDataObjectInitializer
    {
        private readonly ISession _session;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IBackend _backend;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        /// <summary>
        /// The only mutable state in the class, shared by every later initialization on this
        /// instance. If SetType was never called, it holds the enum's default value.
        /// </summary>
        private ExpensesType _expensesType;

        public GwExpensesObjectInitializer(ISession session, IDateTimeInfoProvider dateTimeInfoProvider, IBackend backend, ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _session = session;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _backend = backend;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        /// <summary>
        /// Must be called before SetDefaultValuesAsync, because that method reads this value both
        /// for the stored type id and for choosing the per-kind branch.
        /// </summary>
        public void SetType(ExpensesType type)
        {
            _expensesType = type;
        }

        /// <summary>
        /// The order of steps matters. The shared defaults run before the ancestor step, so the
        /// ancestor keyword and appointment date replace the plain type-prefix keyword and today's
        /// date. The per-kind defaults run before their own ancestor helpers, which overwrite them
        /// only where the project supplies values.
        /// </summary>
        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            var typeId = ExpensesUtilGw.GetExpensesTypeId(_expensesType);
            coreDataObject[FieldNames.Expenses.ExpensesType].SetValue(typeId);

            ICoreDataObject projectAncestor = null;
            ICoreDataObject directAncestor = null;

            // With no ancestors both references stay null, and every ancestor helper below returns
            // early on null.
            if (ancestorCoreDataObjectCollection.HasAncestors)
            {
                directAncestor = ancestorCoreDataObjectCollection.DirectAncestor;
                // The project is searched for in the project management hierarchy, not only among
                // direct parents. When no project is found the result goes on as null, which the
                // helpers accept.
                var projectCoreDataObject = await ancestorCoreDataObjectCollection.GetAncestorAsync(_specialHierarchyProvider.ProjectManagementHierarchyId, ObjectTypeNames.Project);
                projectAncestor = projectCoreDataObject;
            }

            SetDefaultFields(coreDataObject);
            SetFieldsFromAncestors(coreDataObject, directAncestor, projectAncestor);

            // The switch has no default branch, so any other enum value gets only the type id and
            // the shared fields.
            switch (_expensesType)
            {
                case ExpensesType.Receipt:
                    SetDefaultReceiptFields(coreDataObject);
                    SetReceiptFieldsFromAncestors(coreDataObject, projectAncestor);
                    break;
                case ExpensesType.LumpSum:
                    SetDefaultLumpSumFields(coreDataObject);
                    SetLumpSumFieldsFromAncestors(coreDataObject, projectAncestor);
                    break;
                case ExpensesType.Travel:
                    // Awaited because the travel defaults query the backend for the last used
                    // odometer reading.
                    await SetDefaultTravelFields(coreDataObject);
                    SetTravelFieldsFromAncestors(coreDataObject, projectAncestor);
                    break;
                case ExpensesType.PerDiem:
                    SetDefaultPerDiemFields(coreDataObject);
                    // Per diem fields come from an appointment ancestor first and the project
                    // second. The appointment's Start and End overwrite the per diem defaults of
                    // today and tomorrow.
                    if (ancestorCoreDataObjectCollection.HasAncestors)
                    {
                        var appointmentAncestor = await ancestorCoreDataObjectCollection.GetAncestorAsync(_specialHierarchyProvider.ProjectManagementHierarchyId, ObjectTypeNames.Appointment);
                        SetPerDiemFieldsFromAppointmentAncestors(coreDataObject, appointmentAncestor);
                        SetPerDiemFieldsFromProjectAncestors(coreDataObject, projectAncestor);
                    }
                    break;
            }
        }

        private void SetDefaultFields(ICoreDataObject coreDataObject)
        {
            // The expense is assigned to the session owner by display name and by Guid.
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ItdUserName, _session.Owner.DisplayName);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ItdUserId, _session.Owner.Guid);
            // Passing an empty keyword leaves just the type prefix and a trailing space. For
            // example, a type text of "Hotel" gives "Hotel ".
            SetKeywordWithTypePrefix(coreDataObject, string.Empty);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.Start, _dateTimeInfoProvider.Today);
        }

        private void SetFieldsFromAncestors(ICoreDataObject coreDataObject, ICoreDataObject directAncestor, ICoreDataObject projectAncestor)
        {
            if (directAncestor == null)
            {
                return;
            }

            // Links the new expense to its direct parent by type name and GGUID; without an
            // ancestor these fields stay unset.
            coreDataObject[FieldNames.Expenses.ParentTableName].SetValue(directAncestor.ObjectTypeName);
            coreDataObject[FieldNames.Expenses.ParentGuid].SetValue(directAncestor.GGUID);
            string keyword = GenerateKeywordFromAncestor(directAncestor);
            SetKeywordWithTypePrefix(coreDataObject, keyword);

            // Only an appointment parent moves the start date. Other parents, projects included,
            // keep today from SetDefaultFields.
            if (directAncestor.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                SetStartTimeFromAppointmentAncestor(coreDataObject, directAncestor);
            }
        }

        /// <summary>
        /// Address parents have their descriptive text built by AddressUtil, and every other parent
        /// type contributes its own Keyword field.
        /// </summary>
        private string GenerateKeywordFromAncestor(ICoreDataObject directAncestor)
        {
            if (directAncestor.ObjectTypeName == ObjectTypeNames.Address)
            {
                return AddressUtil.GetAddressInfo(directAncestor);
            }

            return directAncestor[FieldNames.Keyword].GetValue<string>();
        }

        private void SetStartTimeFromAppointmentAncestor(ICoreDataObject coreDataObject, ICoreDataObject appointmentAncestor)
        {
            var appointmentStart = appointmentAncestor[FieldNames.Appointment.Start].GetValue<DateTime?>();

            if (appointmentStart == null)
            {
                return;
            }

            // Only the calendar day is kept. An appointment starting at 14:30 gives that same day
            // at 00:00.
            var datePartOfAppointmentStart = appointmentStart.Value.Date;
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.Start, datePartOfAppointmentStart);
        }

        private bool GenerateExternalBillingFromAncestor(ICoreDataObject projectAncestor)
        {
            // Returns false when there is no project, or when the project's BillExpenses field
            // yields null.
            return projectAncestor?[FieldNames.Project.BillExpenses].GetValue<bool?>() ?? false;
        }

        private void SetDefaultReceiptFields(ICoreDataObject coreDataObject)
        {
            SetValueAddedTaxField(coreDataObject);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.InternalGrossSum, 0M);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.InternalSum, 0M);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternalSum, 0M);
        }

        private void SetValueAddedTaxField(ICoreDataObject coreDataObject)
        {
            var field = coreDataObject[FieldNames.Expenses.ValueAddedTax];

            // Fields at or below NoRight are skipped completely, so no suggestion is chosen for
            // users without access.
            if (field.Right <= FieldRight.NoRight)
            {
                return;
            }

            var suggestedValue = field.GetValue<ISuggestedValue>();
            // The first offered VAT option becomes the preset; a null or empty list leaves the
            // field unchanged.
            IPossibleValue suggestedPossibleValue = suggestedValue.PossibleValues?.FirstOrDefault();

            if (suggestedPossibleValue != null)
            {
                suggestedValue.Set(suggestedPossibleValue);
            }
        }

        private void SetDefaultLumpSumFields(ICoreDataObject coreDataObject)
        {
            // Lump sums start as externally billed. Unlike the other kinds, their ancestor helper
            // never changes this flag.
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternallyBilled, true);
        }

        private async Task SetDefaultTravelFields(ICoreDataObject coreDataObject)
        {
            SetValueBasedOnDecimalSetting(coreDataObject, _session.Settings.Expenses.KmExtern, FieldNames.Expenses.PriceKmExternal);
            SetValueBasedOnDecimalSetting(coreDataObject, _session.Settings.Expenses.KmIntern, FieldNames.Expenses.PriceKmInternal);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.UsedCar, _session.Settings.Expenses.UsedCar);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.InternalSum, 0M);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.FixedKmToBill, 0);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternalSum, 0M);
            // A fresh helper is built on each call. When a reading exists, start and end both get
            // it, so the driven distance begins at zero.
            var lastKm = await new ExpensesTravelLastUsedKmHelper(_backend).GetLastKm(coreDataObject);

            if (lastKm != null)
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CountKmStart, lastKm.Value);
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CountKmEnd, lastKm.Value);
            }
        }

        private void SetValueBasedOnDecimalSetting(ICoreDataObject coreDataObject, string setting, FieldName fieldName)
        {
            // A comma is turned into a point so that "1,5" parses as 1.5. Only a decimal point is
            // allowed, so "-0.3" or "1.234,5" (which becomes "1.234.5") fail to parse and fall
            // back to 0.0.
            var value = double.TryParse(setting.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var result) ? result : 0.0;

            CheckRightAndSetValue(coreDataObject, fieldName, value);
        }

        private void SetReceiptFieldsFromAncestors(ICoreDataObject coreDataObject, ICoreDataObject projectAncestor)
        {
            if (projectAncestor == null)
            {
                return;
            }

            // Once an external billing timestamp exists, the billing flag is left as it is rather
            // than taken from the project.
            if (coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>() != null)
            {
                return;
            }

            var externalBilling = GenerateExternalBillingFromAncestor(projectAncestor);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternallyBilled, externalBilling);
        }

        private void SetLumpSumFieldsFromAncestors(ICoreDataObject coreDataObject, ICoreDataObject projectAncestor)
        {
            if (projectAncestor == null)
            {
                return;
            }

            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();

            if (externalBilledTimestamp != null)
            {
                return;
            }

            // The project's lump sum, when present, becomes the external sum. A project without
            // one leaves ExternalSum unchanged.
            var itdLumpSum = projectAncestor[FieldNames.Project.ItdLumpSum].GetValue<decimal?>();

            if (itdLumpSum != null)
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternalSum, itdLumpSum.Value);
            }
        }

        private void SetTravelFieldsFromAncestors(ICoreDataObject coreDataObject, ICoreDataObject projectAncestor)
        {
            if (projectAncestor == null)
            {
                return;
            }

            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();

            if (externalBilledTimestamp != null)
            {
                return;
            }

            var externalBilling = GenerateExternalBillingFromAncestor(projectAncestor);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternallyBilled, externalBilling);
            // Fixed kilometres only count when the project bills expenses externally; with no
            // fixed value the method stops after the billing flag.
            var fixedKmToBill = projectAncestor[FieldNames.Project.FixedKmToBill].GetValue<int?>();

            if (fixedKmToBill == null)
            {
                return;
            }

            if (externalBilling)
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.FixedKmToBill, fixedKmToBill.Value);
                var priceKm = coreDataObject[FieldNames.Expenses.PriceKmExternal].GetValue<decimal?>();

                if (priceKm != null)
                {
                    // External sum = fixed kilometres × external price per km. For example, 40 km
                    // at 0.30 gives 12.00. With no price set, the sum keeps its earlier default.
                    CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternalSum, fixedKmToBill.Value * priceKm.Value);
                }
            }
        }

        private void SetPerDiemFieldsFromProjectAncestors(ICoreDataObject coreDataObject, ICoreDataObject projectAncestor)
        {
            if (projectAncestor == null)
            {
                return;
            }

            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();

            if (externalBilledTimestamp != null)
            {
                return;
            }

            var externalBilling = GenerateExternalBillingFromAncestor(projectAncestor);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.ExternallyBilled, externalBilling);
        }

        private void SetPerDiemFieldsFromAppointmentAncestors(ICoreDataObject coreDataObject, ICoreDataObject appointmentAncestor)
        {
            if (appointmentAncestor == null)
            {
                return;
            }

            var start = appointmentAncestor[FieldNames.Appointment.Start].GetValue<DateTime?>();
            var end = appointmentAncestor[FieldNames.Appointment.End].GetValue<DateTime?>();

            // Whole-day appointments may store their end as 23:59, which is moved to the next
            // midnight before being copied.
            if (appointmentAncestor[FieldNames.Appointment.WholeDay].GetValue<bool?>() ?? false)
            {
                end = FixEndDateForWholeDayAppointments(end);
            }

            if (start != null)
            {
                // Start and End are each copied on their own, so an appointment with only one of
                // them set overwrites just that field.
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.Start, start.Value);
            }

            if (end != null)
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.End, end.Value);
            }
        }

        /// <summary>
        /// Returns null for null input and leaves other times unchanged. An end of exactly 23:59:00
        /// becomes 00:00 of the following day.
        /// </summary>
        private DateTime? FixEndDateForWholeDayAppointments(DateTime? endDate)
        {
            if (endDate == null)
            {
                return null;
            }

            // The comparison uses the full time of day, so 23:59:30 or 23:59:59 is not moved.
            if (!endDate.Value.TimeOfDay.Equals(new TimeSpan(23, 59, 00)))
            {
                return endDate;
            }

            return endDate.Value.AddMinutes(1);
        }

        private void SetLegacyField(ICoreDataObject coreDataObject)
        {
            // Only objects that are still new get the legacy flag set to false; existing ones keep
            // their stored value.
            if (coreDataObject.IsNew)
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.GwLegacy, false);
            }
        }

        private bool IsPerDiemExpenseCalculatedManually()
        {
            // True only for the AlwaysComputedManually mode; every other mode leaves the manual
            // calculation flag off.
            return _session.Settings.Expenses.PerDiemCalculationType == PerDiemComputationType.AlwaysComputedManually;
        }

        private void SetDefaultPerDiemFields(ICoreDataObject coreDataObject)
        {
            SetLegacyField(coreDataObject);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.OvernightStay, false);
            // The default span runs from today (set in SetDefaultFields) to tomorrow, unless an
            // appointment ancestor replaces it.
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.End, _dateTimeInfoProvider.Today.AddDays(1));
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CalculateManually, IsPerDiemExpenseCalculatedManually());
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CountBreakfast, 0);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CountLunch, 0);
            CheckRightAndSetValue(coreDataObject, FieldNames.Expenses.CountDinner, 0);
            // Runs before the project ancestor step, so it reads ExternallyBilled as the field
            // stands at this point in the sequence.
            InitializeExternalSumForPerDiemExpense(coreDataObject);
            SetDefaultCountry(coreDataObject);
        }

        private void SetDefaultCountry(ICoreDataObject coreDataObject)
        {
            var countryCoreField = coreDataObject[FieldNames.Expenses.Country];
            var suggestedCountryValue = countryCoreField?.GetValue<ISuggestedValue>();
            var defaultCountry = _session.Settings.Expenses.DefaultCountry;
            // The configured country is matched against each option's database-language value; a
            // null settings value or option list simply yields no match.
            var defaultCountryPossibleValue = suggestedCountryValue?.PossibleValues?.FindByDatabaseLanguageValue(defaultCountry);

            if (defaultCountryPossibleValue != null)
            {
                suggestedCountryValue.Set(defaultCountryPossibleValue);
            }
            else if (suggestedCountryValue?.PossibleValues?.FirstOrDefault() != null)
            {
                suggestedCountryValue.Set(suggestedCountryValue.PossibleValues.FirstOrDefault());
            }
        }

        private void InitializeExternalSumForPerDiemExpense(ICoreDataObject coreDataObject)
        {
            var externallyBilled = coreDataObject[FieldNames.Expenses.ExternallyBilled]?.GetValue<bool>();
            var externalSumCoreField = coreDataObject[FieldNames.Expenses.ExternalSum];

            // A null field or a false value takes the else branch.
            if (externallyBilled != null && externallyBilled.Value)
            {
                // When billed, the external sum copies the internal sum and stays editable.
                // Otherwise it is forced to 0 and made read-only.
                var internalSum = coreDataObject[FieldNames.Expenses.InternalSum]?.GetValue<double>();

                externalSumCoreField.SetValue(internalSum);
                externalSumCoreField.InputState = FieldInputState.Editable;
            }
            else
            {
                externalSumCoreField.SetValue(0);
                externalSumCoreField.InputState = FieldInputState.ReadOnly;
            }
        }

        private void SetKeywordWithTypePrefix(ICoreDataObject coreDataObject, string keyword)
        {
            // With an empty or missing type text the Keyword is never written, so neither the
            // prefix nor the ancestor keyword is stored.
            var typeKeyword = coreDataObject[FieldNames.GwsType].GetValue<string>();

            if (!string.IsNullOrEmpty(typeKeyword))
            {
                CheckRightAndSetValue(coreDataObject, FieldNames.Keyword, typeKeyword + " " + keyword);
            }
        }
    }
}
