/*
 * When an expense object is created for editing, the listener subscribes to parent changes in its
 * project-management hierarchy. On each non-batched change it writes the direct parent's type name
 * and guid onto the expense. It then hands work to the cross dispatcher without awaiting it, and
 * that work copies billing fields from the nearest project ancestor, chosen per expense type.
 * Per-diem expenses also take their country from the nearest address ancestor. Each take-over runs
 * only while the matching billed timestamp is still empty, and backend exceptions raised during
 * the work are swallowed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Loader;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    /// <summary>
    /// Class to handle automatic changes on Expense entities.
    /// </summary>
    [CoreDataObjectListener("ITDSPESEN", EditingOnly = true)]
    public class ExpensesPrimaryLinkListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Loads the full project and address objects, because the field values are read from the
        /// loaded objects rather than from the hierarchy parents.
        /// </summary>
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;

        public ExpensesPrimaryLinkListener(IDataObjectRepository dataObjectRepository, ICrossDispatcher crossDispatcher, ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _crossDispatcher = crossDispatcher;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            // Objects without the project-management hierarchy get no subscription, so no field is
            // ever taken over for them.
            if (coreDataObject.Hierarchies.TryGetHierarchy(_specialHierarchyProvider.ProjectManagementHierarchyId, out var projectManagementHierarchy))
            {
                projectManagementHierarchy.ParentsChanged += OnParentsChanged;
            }
        }

        private void OnParentsChanged(ICoreHierarchy hierarchy, CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            var coreDataObject = eventArgs.CoreDataObject;

            // Batched parent changes are skipped entirely, so not even the parent table name and
            // guid are written for them.
            if (eventArgs.Batched)
            {
                return;
            }

            // The last entry of the new parents is treated as the direct parent; for parents [A,
            // B], B is used.
            var directParent = eventArgs.NewParents?.LastOrDefault();

            // A null or empty parent list leaves the expense untouched.
            if (directParent == null)
            {
                return;
            }

            // The handler returns at once, and the async work's result is not observed by this
            // event handler.
            _crossDispatcher.ExecuteAndForget(() =>
                OnPrimaryLinkedParentsChanged(coreDataObject, directParent, eventArgs.NewParents));
        }

        private async Task OnPrimaryLinkedParentsChanged(ICoreDataObject coreDataObject, ICoreHierarchicalParent directParent, ICoreHierarchicalParents parents)
        {
            try
            {
                // These two fields are written before the type check, so they are set even when no
                // project ancestor exists and the method returns early.
                coreDataObject[FieldNames.Expenses.ParentTableName].SetValue(directParent.ObjectType.Name);
                coreDataObject[FieldNames.Expenses.ParentGuid].SetValue(directParent.Guid);

                var expensesType = coreDataObject.GetExpensesTypeFromCoreDataObject();
                // The nearest project is the last one of type Project in the parent list.
                var projectParent = parents?.LastOrDefault(parent => parent.ObjectType.Name == ObjectTypeNames.Project);
                // Per-diem continues without a project because it can still take the country from
                // an address, and its project step checks for null itself. Every other type needs
                // a project ancestor.
                if (projectParent == null && expensesType != ExpensesType.PerDiem)
                {
                    return;
                }

                // Any expense type outside these four cases gets only the parent fields set above.
                switch(expensesType)
                {
                    case ExpensesType.LumpSum:
                        await TakeOverFieldsFromParentProjectForLumpSum(coreDataObject, projectParent);
                        break;
                    case ExpensesType.PerDiem:
                        await TakeOverFieldsForPerDiemExpenses(coreDataObject, parents);
                        break;
                    case ExpensesType.Travel:
                        await TakeOverFieldsFromParentProjectForTravel(coreDataObject, projectParent);
                        break;
                    case ExpensesType.Receipt:
                        await TakeOverFieldsFromParentProjectForReceipt(coreDataObject, projectParent);
                        break;
                }
            }
            catch (BackendException)
            {
                // ignore
            }
        }

        private async Task TakeOverFieldsFromParentProjectForReceipt(ICoreDataObject coreDataObject, ICoreHierarchicalParent projectParent)
        {
            // Once the expense has been billed externally, the timestamp is set, and
            // ExternallyBilled is no longer overwritten from the project.
            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();
            if (externalBilledTimestamp == null)
            {
                var project = await _dataObjectRepository.GetAsync(projectParent.ObjectType, projectParent.Guid);
                TakeOver<bool>(project, FieldNames.Project.BillExpenses, coreDataObject, FieldNames.Expenses.ExternallyBilled);
            }
        }


        private async Task TakeOverFieldsFromParentProjectForLumpSum(ICoreDataObject coreDataObject, ICoreHierarchicalParent projectParent)
        {
            // Take over lump sum from project dataobject
            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();
            if (externalBilledTimestamp == null)
            {
                var project = await _dataObjectRepository.GetAsync(projectParent.ObjectType, projectParent.Guid);
                // The project's lump sum becomes the expense's external sum.
                TakeOver<decimal>(project, FieldNames.Project.ItdLumpSum, coreDataObject, FieldNames.Expenses.ExternalSum);
            }
        }

        private async Task TakeOverFieldsFromParentProjectForTravel(ICoreDataObject coreDataObject, ICoreHierarchicalParent projectParent)
        {
            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp].GetValue<DateTime?>();
            if (externalBilledTimestamp == null)
            {
                var project = await _dataObjectRepository.GetAsync(projectParent.ObjectType, projectParent.Guid);
                TakeOver<bool>(project, FieldNames.Project.BillExpenses, coreDataObject, FieldNames.Expenses.ExternallyBilled);
                // A null BillExpenses counts as false. In that case TakeOver also leaves
                // ExternallyBilled unchanged, and the fixed kilometres are not copied.
                if (project[FieldNames.Project.BillExpenses].GetValue<bool?>() ?? false)
                {
                    TakeOver<int>(project, FieldNames.Project.FixedKmToBill, coreDataObject, FieldNames.Expenses.FixedKmToBill);
                }
            }
        }

        private async Task TakeOverFieldsForPerDiemExpenses(ICoreDataObject coreDataObject, ICoreHierarchicalParents parents)
        {
            var projectParent = parents?.LastOrDefault(parent => parent.ObjectType.Name == ObjectTypeNames.Project);
            var addressParent = parents?.LastOrDefault(parent => parent.ObjectType.Name == ObjectTypeNames.Address);

            // The two timestamps guard independent steps: the internal one guards the address step
            // and the external one guards the project step. An externally billed per diem can
            // therefore still get its country updated.
            var internalBilledTimestamp = coreDataObject[FieldNames.Expenses.InternalBilledTimestamp]?.GetValue<DateTime?>() ?? null;
            var externalBilledTimestamp = coreDataObject[FieldNames.Expenses.ExternalBilledTimestamp]?.GetValue<DateTime?>() ?? null;

            // taking over country from travel address
            if (internalBilledTimestamp == null)
            {
                await TakeOverFieldsFromParentAddressForPerDiem(coreDataObject, addressParent);
            }

            // taking over values from project
            if (externalBilledTimestamp == null)
            {
                await TakeOverFieldsFromParentProjectForPerDiem(coreDataObject, projectParent);
            }
        }

        private async Task TakeOverFieldsFromParentProjectForPerDiem(ICoreDataObject coreDataObject, ICoreHierarchicalParent projectParent)
        {
            if (projectParent != null)
            {
                var project = await _dataObjectRepository.GetAsync(projectParent.ObjectType, projectParent.Guid);
                // A project that fails to load is skipped silently.
                if (project != null)
                {
                    TakeOver<bool>(project, FieldNames.Project.BillExpenses, coreDataObject, FieldNames.Expenses.ExternallyBilled);
                }
            }
        }

        private async Task TakeOverFieldsFromParentAddressForPerDiem(ICoreDataObject coreDataObject, ICoreHierarchicalParent addressParent)
        {
            if (addressParent != null)
            {
                var address = await _dataObjectRepository.GetAsync(addressParent.ObjectType, addressParent.Guid);
                // Takes the display value of the address's Country field at Index(1). This is null
                // if the address or the field is missing.
                var countryName = address?[FieldNames.Address.Country.Index(1)]?.DisplayValue;
                // The country is set only if some possible value of the expense's Country field
                // has the same display value. If the field, its definition or its value list is
                // missing, the check yields false. For example, a display value of "X" that is
                // absent from the list leaves the country unchanged.
                if (coreDataObject[FieldNames.Expenses.Country]?.Definition?.PossibleValues?.
                    Where(p => p.GetDisplayValue<string>() == countryName).Any() ?? false)
                {
                    coreDataObject[FieldNames.Expenses.Country].SetValue(countryName);
                }

            }
        }

        /// <summary>
        /// Reads the source field as a nullable T and writes it only when it has a value. An empty
        /// project field therefore never clears an existing expense value.
        /// </summary>
        private void TakeOver<T>(ICoreDataObject projectDataObject, FieldName parentFieldName, ICoreDataObject coreDataObject, FieldName fieldName) where T : struct
        {
            var parentValue = projectDataObject[parentFieldName].GetValue<T?>();
            if (parentValue.HasValue)
            {
                coreDataObject[fieldName].SetValue(parentValue.Value);
            }
        }
    }
}
