/*
 * Wraps one dependent object as a node of the hierarchical tree. Identity, group flag and parent
 * reference are read live from the object's fields, and the tree fills in Level and Children.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using D = LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public abstract class HierarchicalDependentObjectTreeItem
    {
        protected HierarchicalDependentObjectTreeItem(IDependentCoreDataObject dependentCoreDataObject)
        {
            DependentCoreDataObject = dependentCoreDataObject;
        }

        public IDependentCoreDataObject DependentCoreDataObject { get; }

        /// <summary>
        /// Read from the object on every access. The tree matches this value against other items'
        /// GroupGuid to find parents.
        /// </summary>
        public string GGUID => DependentCoreDataObject[(D.FieldName)"GGUID"].GetValue<string>();

        protected abstract D.FieldName IsGroupFieldName { get; }

        /// <summary>
        /// Derived classes name the field that marks the item as a group. Flatten uses this flag to
        /// choose between the group and leaf factories.
        /// </summary>
        public virtual bool IsGroup => DependentCoreDataObject[IsGroupFieldName].GetValue<bool>();

        protected abstract D.FieldName GroupGuidFieldName { get; }

        public virtual string GroupGuid => DependentCoreDataObject[GroupGuidFieldName].GetValue<string>();

        /// <summary>
        /// Set by the tree's SetGroupLevel on each rebuild; roots are 0.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// A missing or null value counts as not optional.
        /// </summary>
        public bool IsOptional => DependentCoreDataObject[(D.FieldName)"OPTIONALPOSITION"].GetValue<bool?>() ?? false;

        public List<HierarchicalDependentObjectTreeItem> Children { get; } = new List<HierarchicalDependentObjectTreeItem>();
    }
}
