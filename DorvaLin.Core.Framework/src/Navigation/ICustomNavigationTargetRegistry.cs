using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// A repository for registering new <see cref="ICustomNavigationRequestFactory"/> objects..
    /// </summary>
    internal interface ICustomNavigationTargetRegistry
    {

        /// <summary>
        /// Registers a new custom navigation request factory.
        /// </summary>
        /// <param name="customNavigationRequestFactory">The new factory.</param>
        void RegisterFactory(ICustomNavigationRequestFactory customNavigationRequestFactory);


        /// <summary>
        /// Checks whether any <see cref="ICustomNavigationRequestFactory"/> can create a <see cref="NavigationRequest"/> for the given intent.
        /// </summary>
        /// <param name="sourceForm">The form from which to navigate.</param>
        /// <param name="intentProperty">The intent property.</param>
        bool CanCreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty);


        /// <summary>
        /// Tries to create a <see cref="NavigationRequest"/> for the given intent.
        /// This works only if one of the registered <see cref="ICustomNavigationRequestFactory"/> supports this intent.
        /// Otherwise, this method returns <code>false</code>.
        /// </summary>
        /// <param name="sourceForm">The form from which to navigate.</param>
        /// <param name="intentProperty">The intent property.</param>
        /// <param name="navigationFlags">The navigation flags of the target intent definition.</param>
        /// <param name="navigationRequest">The resulting <see cref="NavigationRequest"/>.</param>
        bool TryCreateNavigationRequest(
            IFormViewModel sourceForm,
            IntentProperty intentProperty,
            NavigationFlags navigationFlags,
            out NavigationRequest navigationRequest
        );

    }
}
