/*
 * Operators for comparing a field: equal or not equal.
 */
namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    public enum FieldComparisonConstraintOperator
    {
        Equal,
        NotEqual
    }
}
