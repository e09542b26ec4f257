/*
 * After a frame navigation, issues a second navigation built from the request's target form, but
 * only when the base class checks IsSubGroupSelectorNavigation and HasTwoColumnSelector both pass
 * and the frame has one column.
 */
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
  [LayoutModifier]
  public class AppSelectorSubGroupNavigationModifier : AppSelectorLayoutModifierBase
  {
    public AppSelectorSubGroupNavigationModifier(INavigationDecisionService navigationDecisionService, ISpecialInAppReferenceProvider specialInAppReferenceProvider)
        : base(navigationDecisionService, specialInAppReferenceProvider)
    {
    }

    public override void OnAfterNavigateInFrame(IFrame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
    {
      if (this.IsSubGroupSelectorNavigation(navigationRequest) && this.HasTwoColumnSelector(layoutInfo.DisplayClass))
      {
        // Only a single-column frame gets the follow-up request; any other column count leaves the
        // frame as navigated.
        if (frame.ColumnCount == 1)
        {
          var implicitNavigationRequest = this.CreateImplicitDefaultAppNavigationRequest(navigationRequest.TargetForm);
          // The cast on null picks the IFormViewModel[] overload of Navigate and passes no view
          // models.
          frame.Navigate(implicitNavigationRequest, layoutInfo, (IFormViewModel[])null);
        }
      }
    }
  }
}
