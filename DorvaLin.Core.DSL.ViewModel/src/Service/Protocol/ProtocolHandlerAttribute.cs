/*
 * Marks a protocol handler class with the call type it handles, which serves as its lookup id.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.DSL.ViewModel.Service.Protocol {
    public class ProtocolHandlerAttribute : AppConstructWithIdAttribute {
        public ProtocolHandlerAttribute(string callToHandle) :base(callToHandle){ }
    }
}
