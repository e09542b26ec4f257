/*
 * Before a navigation inside a tab, resets an app navigation's intent to PagesToKeep 0 when
 * HasOneColumnSelector holds for the current display class; every other request passes through
 * untouched.
 */
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class AppSelectorInitialAppNavigationModifier : AppSelectorLayoutModifierBase
    {
        public AppSelectorInitialAppNavigationModifier(INavigationDecisionService navigationDecisionService,
           ISpecialInAppReferenceProvider specialInAppReferenceProvider) : base(navigationDecisionService, specialInAppReferenceProvider)
        {
        }

        public override void OnBeforeNavigateInTab(ITab tab, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            if (IsAppNavigation(navigationRequest) && HasOneColumnSelector(layoutInfo.DisplayClass) && navigationRequest.Intent.PagesToKeep != 0)
            {
                // The intent is rebuilt with the same Id, Mode and Type, and only when PagesToKeep
                // is nonzero, so a request already at 0 keeps its original intent object.
                navigationRequest.Intent = new IntentDefinition(navigationRequest.Intent.Id, navigationRequest.Intent.Mode, navigationRequest.Intent.Type, 0);
            }
        }      
    }
}
