using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Factory for <see cref="NavigationRequest"/> for intents.
    ///
    /// This factory works a bit different than the other factories below.
    /// The intent property gets handed over here, not the intent name with all the parameters.
    ///
    /// This is because of the custom intents.
    /// Custom intents are wrappers for custom objects, e. g. an intent to show a barcode scanner.
    /// Therefore, we have to know the actual intent property here to decide whether the intent is
    /// this kind of special intent or a normal one.
    /// </summary>
    internal interface ICustomNavigationRequestFactory
    {

        /// <summary>
        /// Checks whether this <see cref="ICustomNavigationRequestFactory"/> can create a <see cref="NavigationRequest"/> for the given intent.
        /// </summary>
        /// <param name="sourceForm">The form from which to navigate.</param>
        /// <param name="intentProperty">The intent property.</param>
        bool CanCreate(IFormViewModel sourceForm, IntentProperty intentProperty);


        /// <summary>
        /// Tries to create a <see cref="NavigationRequest"/> for the given intent.
        /// </summary>
        /// <param name="sourceForm">The form from which to navigate.</param>
        /// <param name="intentProperty">The intent property.</param>
        /// <param name="navigationFlags">The navigation flags of the target intent definition.</param>
        /// <param name="navigationRequest">The resulting <see cref="NavigationRequest"/>.</param>
        bool TryCreate(
            IFormViewModel sourceForm, 
            IntentProperty intentProperty, 
            NavigationFlags navigationFlags, 
            out NavigationRequest navigationRequest
        );

    }
}
