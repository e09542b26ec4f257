using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    /// <summary>
    /// Marks a class as the handler for one call type; the string passed to the constructor is the
    /// call type that links are matched against.
    /// </summary>
    public class LinkActivationHandlerAttribute : AppConstructWithIdAttribute
    {
        /// <summary>
        /// When true, RequiresSession on the service reports that links of this call type need a
        /// session.
        /// </summary>
        public bool RequiresSession { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkActivationHandlerAttribute"/> class.
        /// </summary>
        public LinkActivationHandlerAttribute(string callToHandle) : base(callToHandle)
        {
        }
    }
}
