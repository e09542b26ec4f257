/*
 * Carries an object's previous and new hierarchical parents in a change notification, and passes
 * the changed object on to the base event arguments.
 */
namespace DorvaLin.Core.Framework.Data.Hierarchy
{
    public class CoreHierarchicalParentsChangedEventArgs : CoreDataChangedEventArgs
    {
        public ICoreHierarchicalParents PreviousParents { get; }
        public ICoreHierarchicalParents NewParents { get; }
        /// <summary>
        /// Unlike the parent properties, this one stays writable after construction, and the
        /// constructor leaves it false.
        /// </summary>
        public bool Batched { get; set; }


        internal CoreHierarchicalParentsChangedEventArgs(ICoreDataObject coreDataObject, ICoreHierarchicalParents previousParents, ICoreHierarchicalParents newParents) : base(coreDataObject)
        {
            this.PreviousParents = previousParents;
            this.NewParents = newParents;
        }
    }
}
