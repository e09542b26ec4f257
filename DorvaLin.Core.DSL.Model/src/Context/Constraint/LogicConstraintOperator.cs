/*
 * Operators that join constraints: logical and or or.
 */
namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    public enum LogicConstraintOperator
    {
        And,
        Or
    }
}
