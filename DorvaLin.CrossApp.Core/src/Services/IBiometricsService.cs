/*
 * Async biometric availability check, plus verification with a title and message.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Services
{
    public interface IBiometricsService
    {
        Task<bool> IsAvailableAsync();

        Task<bool> VerifyAsync(string title, string message);
    }
}
