/*
 * Marks a class as the handler for one protocol call type, given as the ID that a call's type part
 * is matched against. It also states whether that call requires a session.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation
{
    public class ProtocolHandlerAttribute : AppConstructWithIdAttribute
    {
        public ProtocolHandlerAttribute(string callToHandle)
            : base(callToHandle)
        {
        }

        public bool RequiresSession { get; set; }
    }
}
