/*
 * Base for link hierarchies whose parent structure is fixed in code. Subclasses name the direct
 * parent link attribute for each parent type and may also describe one parent that is reached
 * through a GUID field on the object rather than through a link.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Services.Linking
{
    public abstract class HardcodedHierarchyDescription : LinkHierarchyDescription
    {
        /// <summary>
        /// Null when no parent is reached through a GUID field, for example for every primary-link
        /// type other than TASK.
        /// </summary>
        public abstract HardcodedGuidFieldParentDescription GuidFieldParentDescription { get; }

        protected HardcodedHierarchyDescription(
            string id,
            IEnumerable<ObjectTypeName> parentObjectTypeNames,
            IEnumerable<ObjectTypeName> requiredParents,
            string transitiveParentLinkAttribute)
            : base(id, parentObjectTypeNames, requiredParents, transitiveParentLinkAttribute)
        {
        }

        public abstract bool TryGetDirectParentLinkAttribute(ObjectTypeName parentObjectTypeName, out string parentLinkAttribute);

        /// <summary>
        /// Names the field that stores the parent's GUID and that parent's type, for example
        /// ParentTaskGuid pointing to TASK.
        /// </summary>
        public class HardcodedGuidFieldParentDescription
        {
            public FieldName GuidFieldName { get; }

            public ObjectTypeName ParentObjectTypeName { get; }

            public HardcodedGuidFieldParentDescription(FieldName guidFieldName, ObjectTypeName parentObjectTypeName)
            {
                GuidFieldName = guidFieldName;
                ParentObjectTypeName = parentObjectTypeName;
            }
        }
    }
}
