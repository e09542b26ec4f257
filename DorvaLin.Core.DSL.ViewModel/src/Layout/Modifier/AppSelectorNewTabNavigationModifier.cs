/*
 * After a new-tab navigation to a root-group selector, when the display class has a two-column
 * selector, immediately navigates the target frame with a default app request built from the
 * selector's target form. Every other navigation is left as it is.
 */
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class AppSelectorNewTabNavigationModifier : AppSelectorLayoutModifierBase
    {
        public AppSelectorNewTabNavigationModifier(INavigationDecisionService navigationDecisionService,
           ISpecialInAppReferenceProvider specialInAppReferenceProvider)
            : base(navigationDecisionService, specialInAppReferenceProvider)
        {
        }

        public override void OnAfterNavigateInTab(ITab tab, IFrame targetFrame, NavigationRequest navigationRequest,
           LayoutInfo layoutInfo)
        {
            if (IsNewTabNavigation(navigationRequest) && IsRootGroupSelectorNavigation(navigationRequest) && HasTwoColumnSelector(layoutInfo.DisplayClass))
            {
                NavigationRequest defaultAppNavigationRequest = CreateDefaultAppNavigationRequest(navigationRequest.TargetForm);
                // The explicit cast gives the null form list a type, so the call binds to the
                // overload taking IFormViewModel[].
                targetFrame.Navigate(defaultAppNavigationRequest, layoutInfo, (IFormViewModel[])null);
            }
        }
    }
}
