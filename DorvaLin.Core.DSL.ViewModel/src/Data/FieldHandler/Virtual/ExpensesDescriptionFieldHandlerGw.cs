/*
 * Computes a read-only description for expense records on the Gw backend from values the framework
 * passes in as dependent fields. The expense type decides which sum is shown: lump-sum expenses
 * use the external sum and every other type uses the internal sum. GetValue picks that field and
 * reads the user name. FormatDescription then joins the sum's display value and the user with a
 * comma, leaving out whichever part is empty.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ExpensesDescriptionFieldHandlerGw : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => FieldNames.Expenses.ExpensesDecription;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Expenses.ExpensesType,
            FieldNames.Expenses.ExternalSum,
            FieldNames.Expenses.InternalSum,
            FieldNames.Currency,
            FieldNames.Expenses.ItdUserName);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Any result other than LumpSum falls through to the internal sum, including a type
            // the helper cannot resolve.
            var sumField = ExpensesUtilGw.GetExpensesTypeFromDependentFields(dependentFields) == ExpensesType.LumpSum
                ? FieldNames.Expenses.ExternalSum
                : FieldNames.Expenses.InternalSum;

            var user = dependentFields.GetValue<string>(FieldNames.Expenses.ItdUserName);

            return FormatDescription(dependentFields, sumField, user);
        }

        private string FormatDescription(IDependentFields dependentFields, FieldName sumFieldName, string userStr)
        {
            // A missing display value counts as empty, so in that case only the user is returned.
            var sumStr = dependentFields.GetDisplayValue(sumFieldName) ?? string.Empty;

            if (string.IsNullOrEmpty(userStr))
            {
                return sumStr;
            }

            if (string.IsNullOrEmpty(sumStr))
            {
                return userStr;
            }

            // Example: sum display "12.50" and user "user1" give "12.50, user1".
            return sumStr + ", " + userStr;
        }
    }
}
