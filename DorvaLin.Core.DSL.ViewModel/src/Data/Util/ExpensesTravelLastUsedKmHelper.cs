/*
 * Looks up the ending odometer reading of the most recent expense entry recorded for the same car
 * and type as the given object. GetLastKm checks the object's fields and returns null early when a
 * needed value is missing or not readable. GetLastUsageOfCar then asks the backend for a single
 * matching record, newest first. Backend errors end in a null result rather than an exception.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public class ExpensesTravelLastUsedKmHelper
    {
        private readonly IBackend _backend;

        public ExpensesTravelLastUsedKmHelper(IBackend backend)
        {
            _backend = backend;
        }

        /// <summary>
        /// Null means no suggestion in each of these cases: no type, no right to read the used car
        /// field, no car, no matching entry, a backend error, or an entry without an end reading.
        /// </summary>
        public async Task<int?> GetLastKm(ICoreDataObject coreDataObject)
        {
            var gwsType = coreDataObject[FieldNames.GwsType].GetValue<string>();
            if (string.IsNullOrEmpty(gwsType))
            {
                return null;
            }

            var usedCarValue = coreDataObject[FieldNames.Expenses.UsedCar];
            if (usedCarValue.Right <= FieldRight.NoRight)
            {
                return null;
            }
            var usedCar = usedCarValue.GetValue<string>();

            if (string.IsNullOrEmpty(usedCar))
            {
                return null;
            }

            var expenses = await GetLastUsageOfCar(usedCar, gwsType).ConfigureAwait(false);
            return expenses?.GetField<int?>(FieldNames.Expenses.CountKmEnd);
        }

        private async Task<IDataObject> GetLastUsageOfCar(string usedCar, string gwsType)
        {
            // Sorting by start descending and then by end reading descending means the highest
            // reading wins among entries with the same start. Only the first row of the first page
            // is fetched, across all accessible teams.
            var query = new Query
            {
                Filter = new LogicFilter(
                    LogicFilterType.And,
                    new StringComparisonFilter(FieldNames.Expenses.UsedCar, ComparisonOperator.Equal, usedCar),
                    new StringComparisonFilter(FieldNames.GwsType, ComparisonOperator.Equal, gwsType)
                ),
                OrderBy = new QueryOrdering[]
                {
                    new QueryOrdering
                    {
                        Direction = SortOrderDirection.Descending,
                        Field = FieldNames.Expenses.Start
                    },
                    new QueryOrdering
                    {
                        Direction = SortOrderDirection.Descending,
                        Field = FieldNames.Expenses.CountKmEnd
                    }
                },
                TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.Expenses)
            };

            DataObjectList result;
            try
            {
                result = await _backend.GetDataObjectList(ObjectTypeNames.Expenses, query, entriesPerPage: 1, page: 1);
            }
            catch (BackendException)
            {
                return null;
            }

            return result.Objects.FirstOrDefault();
        }
    }
}
