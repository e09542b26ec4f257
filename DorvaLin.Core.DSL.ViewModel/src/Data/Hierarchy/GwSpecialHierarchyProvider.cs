/*
 * Supplies the Gw backend's hierarchy ids. The one PRIMARYLINK id serves as the implicit,
 * parent-context default and project-management hierarchy.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Hierarchy
{
   public class GwSpecialHierarchyProvider : ISpecialHierarchyProvider
   {
      private const string PRIMARY_LINK_HIERARCHY_ID = "PRIMARYLINK";

      public string ImplicitHierarchyId => PRIMARY_LINK_HIERARCHY_ID;
      public string ParentContextItemDefaultHierarchyId => PRIMARY_LINK_HIERARCHY_ID;

      public string ProjectManagementHierarchyId => PRIMARY_LINK_HIERARCHY_ID;
   }
}
