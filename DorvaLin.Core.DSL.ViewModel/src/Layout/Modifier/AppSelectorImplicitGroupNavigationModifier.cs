/*
 * After a back navigation, this drops the new top history frame and unloads it when implicit group
 * navigation opened it and it has either a single column or two columns whose second form came
 * from implicit app navigation.
 */
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class AppSelectorImplicitGroupNavigationModifier : LayoutModifierBase
    {
        public override void OnAfterNavigateBack(IManipulableTab tab, LayoutInfo layoutInfo)
        {
            if (tab.History.Size < 2)
            {
                //not applicable when at root
                return;
            }

            var topFrame = tab.History.TopFrame;
            if (topFrame?.SourceNavigationFlags.HasFlag(NavigationFlags.ImplicitGroupNavigation) != true)
            {
                //not triggered by implicit group navigation => not applicable
                return;
            }

            // Because && binds tighter than ||, this reads: one column, or exactly two columns
            // where the container at index 1 carries ImplicitAppNavigation.
            if (topFrame.ColumnCount == 1 ||
                topFrame.ColumnCount == 2 &&
                topFrame.GetFormContainer(1).SourceNavigationFlags.HasFlag(NavigationFlags.ImplicitAppNavigation))
            {
                tab.History.Pop();
                topFrame.OnUnload();
            }
        }
    }
}
