/*
 * Hierarchy parents change event: the hierarchy and its arguments.
 */
namespace DorvaLin.Core.Framework.Data.Hierarchy {
    public delegate void CoreHierarchicalParentsChangedEventHandler( ICoreHierarchy hierarchy, CoreHierarchicalParentsChangedEventArgs eventArgs );
}
