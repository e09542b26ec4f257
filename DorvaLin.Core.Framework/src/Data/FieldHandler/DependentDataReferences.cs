using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A declarative holder class for the data references that a field depends upon. Dependencies
    /// are declared at a field level as opposed to file level, although dependencies are both inbound and 
    /// outbound file related, outbound dependencies are still represented here.
    /// </summary>
    public class DependentDataReferences
    {
        /// <summary>
        /// Field dependencies only; no permission dependency.
        /// </summary>
        public static DependentDataReferences WithFields(params FieldName[] fieldNames)
        {
            return new DependentDataReferences(fieldNames, false);
        }

        public static DependentDataReferences WithFields(IEnumerable<FieldName> fieldNames)
        {
            // A null sequence gives no field names instead of throwing.
            return new DependentDataReferences(fieldNames?.ToArray() ?? System.Array.Empty<FieldName>(), false);
        }

        public static DependentDataReferences WithFieldsAndPermissions(params FieldName[] fieldNames)
        {
            return new DependentDataReferences(fieldNames, true);
        }

        public static DependentDataReferences WithPermissions()
        {
            return new DependentDataReferences(System.Array.Empty<FieldName>(), true);
        }

        /// <summary>
        /// One shared instance; it has no setters, so it cannot be changed through them.
        /// </summary>
        public static DependentDataReferences Empty { get; } = new DependentDataReferences(System.Array.Empty<FieldName>(), false);

        /// <summary>
        /// Contains the names of all fields the current field depends on.
        /// </summary>
        public IReadOnlyCollection<FieldName> FieldNames { get; }

        /// <summary>
        /// Indicates if the field depends on the contextual permission set presented. This dependency's 
        /// value is dynamically provisioned from the <see cref="IDependentFields"/> passed to
        /// the getter and setter methods. If set to false, then <see cref="IDependentFields.GetRight"/>
        /// and <see cref="IDependentFields.IsLocked(LorleRix.DomainEntity.FieldName)"/>
        /// should return ignorable values. 
        /// </summary>
        public bool Permissions { get; }

        internal DependentDataReferences(IReadOnlyCollection<FieldName> fieldNames, bool permissions)
        {
            FieldNames = fieldNames ?? System.Array.Empty<FieldName>();
            Permissions = permissions;
        }

        public DependentDataReferences Merge(DependentDataReferences otherReferences)
        {
            // Nothing to add, so the same instance is returned.
            if (otherReferences == null
                || (!otherReferences.FieldNames.Any() && !otherReferences.Permissions))
            {
                return this;
            }

            var fieldNames = FieldNames;
            if (otherReferences.FieldNames.Any())
            {
                // Union drops duplicate names, so a name listed on both sides appears once.
                fieldNames = FieldNames.Union(otherReferences.FieldNames).ToArray();
            }

            // Permissions is true when either side depends on them.
            return new DependentDataReferences(fieldNames, Permissions || otherReferences.Permissions);
        }
    }
}
