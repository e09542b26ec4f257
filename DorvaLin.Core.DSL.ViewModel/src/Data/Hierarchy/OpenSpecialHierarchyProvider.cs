/*
 * Supplies the Open backend's hierarchy ids. The project-management id also serves as the implicit
 * hierarchy, and no parent-context default is given.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Hierarchy
{
   public class OpenSpecialHierarchyProvider : ISpecialHierarchyProvider
   {
      private const string PROJECT_MANAGEMENT_HIERARCHY_ID = "ITDPROJECTMGMT";

      public string ImplicitHierarchyId => PROJECT_MANAGEMENT_HIERARCHY_ID;

      /// <summary>
      /// Null means this backend has no default hierarchy for a parent context item.
      /// </summary>
      public string ParentContextItemDefaultHierarchyId => null;

      public string ProjectManagementHierarchyId => PROJECT_MANAGEMENT_HIERARCHY_ID;
   }
}
