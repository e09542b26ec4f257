/*
 * Names the constraint kinds: And, Or and a field match.
 */
namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    public enum ConstraintType
    {
        And,
        Or,
        FieldMatch
    }

}
