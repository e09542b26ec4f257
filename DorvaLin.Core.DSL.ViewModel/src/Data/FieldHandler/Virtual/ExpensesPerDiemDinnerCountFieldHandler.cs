/*
 * Holds a dinner count for expenses on the Gw backend in memory instead of computing it from other
 * fields. SetValue stores the value and GetValue returns it unchanged. Because the value sits in
 * one instance field, all data objects served by the same handler instance share it. A resource
 * string provides the field's title.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ExpensesPerDiemDinnerCountFieldHandler : VirtualFieldHandler<int?>, IStatefulVirtualFieldHandler
    {
        /// <summary>
        /// Null until SetValue is first called, so a new handler reports no count.
        /// </summary>
        private int? _value;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => FieldNames.Expenses.CountDinnerComputed;

        /// <summary>
        /// Empty, because the value comes only from SetValue and never from other fields.
        /// </summary>
        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        protected override int? GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return _value;
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, int? value)
        {
            _value = value;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.ExpensesDinnerCountFieldDisplayName;
        }
    }
}
