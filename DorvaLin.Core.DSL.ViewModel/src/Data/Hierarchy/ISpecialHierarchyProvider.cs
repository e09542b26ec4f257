/*
 * Declares three string hierarchy ids exposed as read-only properties.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Hierarchy
{
    public interface ISpecialHierarchyProvider
    {
        string ImplicitHierarchyId { get; }

        string ParentContextItemDefaultHierarchyId { get; }

        string ProjectManagementHierarchyId { get; }
    }
}
