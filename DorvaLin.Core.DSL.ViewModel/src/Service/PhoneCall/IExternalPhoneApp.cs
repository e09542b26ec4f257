/*
 * An external app that can report whether it is available and place a call to a number.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;

namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    public interface IExternalPhoneApp : IExternalApp
    {
        Task<bool> IsAvailableAsync();

        Task CallAsync(string phoneNumber);
    }
}
