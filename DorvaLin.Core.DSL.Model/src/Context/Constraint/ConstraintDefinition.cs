using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    /// <summary>
    /// Base class for a constraint definition. Constraints are logical filter expressions on a context item - it can be used when
    /// loading an object to ensure that the correct object is always loaded. A recurrent scenario in the core is accessing the
    /// current employee: user.employeeId == viewobject.dataobject.EmployeeID.
    /// </summary>
    public abstract class ConstraintDefinition
    {
        /// <summary>
        /// All the field-names used in the constraint definition.
        /// </summary>
        public abstract IEnumerable<FieldName> ReferencedFieldNames { get; }
    }
}
