/*
 * Creates a data object for a dialed call, linked to another data object, and exposes the call
 * status strings it uses.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    public interface IDialedPhoneCallFactory
    {
        string DialedNumberCallStatus { get; }
        string CompletedCallStatus { get; }
        string PendingCallStatus { get; }

        Task<ICoreDataObject> Create(ICoreDataObject linkedDataObject, string dialedPhoneNumber);
    }
}
