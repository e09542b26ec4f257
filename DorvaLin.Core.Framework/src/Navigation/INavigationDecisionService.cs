using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Builds NavigationRequest objects; pass one to Navigate on INavigationService or
    /// IWindowManager to perform it. The optional builder delegates default to null.
    /// </summary>
    public interface INavigationDecisionService
    {

        /// <summary>
        /// Query this before CreateStartupNavigationRequest to learn whether a startup target
        /// exists.
        /// </summary>
        bool StartupNavigationAvailable();

        /// <summary>
        /// Flags default to None; callers may combine extra NavigationFlags values here.
        /// </summary>
        NavigationRequest CreateStartupNavigationRequest(NavigationFlags navigationFlags = NavigationFlags.None);


        /// <summary>
        /// Output: InAppInitialNavigationRequest
        /// </summary>
        NavigationRequest CreateSubGroupNavigationRequest(
            IFormViewModel sourceForm,
            System.Action<NavigationOptions> navigationOptionsBuilder = null
        );

        /// <summary>
        /// Output: InAppInitialNavigationRequest
        /// </summary>
        NavigationRequest CreateInAppInitialNavigationRequest(
            IFormViewModel sourceForm,
            string inAppId,
            System.Action<NavigationOptions> navigationOptionsBuilder = null
        );

        /// <summary>
        /// Output: InAppInitialNavigationRequest, InAppDataNavigationRequest, ExternalAppNavigationRequest, PageNavigationRequest
        /// </summary>
        NavigationRequest CreateNavigationRequest(
            IFormViewModel sourceForm,
            IntentProperty intentProperty,
            INavigationOptions navigationOptions = null
        );

        /// <summary>
        /// Overload taking an additional formId; the other arguments match the overload above, and
        /// navigationOptions defaults to null in both.
        /// </summary>
        NavigationRequest CreateNavigationRequest(
            IFormViewModel sourceForm,
            IntentProperty intentProperty,
            string formId,
            INavigationOptions navigationOptions = null
        );


        /// <summary>
        /// Output: InAppInitialNavigationRequest, InAppInitialRelatedNavigationRequest, InAppDataRelatedNavigationRequest
        /// </summary>
        NavigationRequest CreateNavigationRequestFromTransition(
            IFormViewModel sourceForm,
            Transition transition,
            INavigationOptions navigationOptions = null
        );


        /// <summary>
        /// Checks whether the intent can navigate with the given exported context.
        /// </summary>
        /// <param name="sourceForm">the source form</param>
        /// <param name="intentProperty">the intent</param>
        /// <param name="exportedContextItem">the available selection context, may be null if no selection context is available</param>
        bool HasNavigationTarget(IFormViewModel sourceForm, IntentProperty intentProperty, IContextItem exportedContextItem);

    }
}
