using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    public interface INavigationService
    {

        /// <summary>
        /// Navigates to the target form given a navigation request.
        /// </summary>
        /// <param name="navigationRequest">Contains the target form, the transition and optional parameters.</param>
        void Navigate(NavigationRequest navigationRequest);

        /// <summary>
        /// The transition and intent overloads need a source form; navigationOptions defaults to
        /// null in both.
        /// </summary>
        void Navigate(IFormViewModel sourceForm, Transition transition, INavigationOptions navigationOptions = null);
        void Navigate(IFormViewModel sourceForm, IntentProperty intentProperty, INavigationOptions navigationOptions = null);

    }
}
