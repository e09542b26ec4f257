using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// GetPossibleTransitionsForIntent filters by the source InApp, while
    /// GetAllTransitionsForIntent does not, so its results can include transitions the intent may
    /// not use from a given form. considerTransitionsFromSourceInAppOnly defaults to false.
    /// </summary>
    public interface ITransitionResolverService
    {

        /// <summary>
        /// Returns the target form from sourceInAppId on depending on the configured intentProperty.
        /// </summary>
        /// <param name="sourceInAppId">InApp ID used to evaluate the intent</param>
        /// <param name="intentProperty">Configured intent to be evaluated</param>
        /// <param name="considerTransitionsFromSourceInAppOnly">ignores all transitions, that are not form source InApp</param>
        /// <returns>Returns enumeration of Transition instances that can be used for navigation</returns>
        IEnumerable<Transition> GetPossibleTransitionsForIntent(string sourceInAppId, IntentProperty intentProperty, bool considerTransitionsFromSourceInAppOnly = false);


        /// <summary>
        /// Returns all transitions that are configured to be targeted by the given intentProperty
        /// regardless of which form the intent is used on
        /// </summary>
        /// <param name="intentProperty">Configured intent to be evaluated</param>
        /// <returns>May return transitions that are not allowed using the given intent, because of their InApp reference.</returns>
        IEnumerable<Transition> GetAllTransitionsForIntent(IntentProperty intentProperty);

    }
}
