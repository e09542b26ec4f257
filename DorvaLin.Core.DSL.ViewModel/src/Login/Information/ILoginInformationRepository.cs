/*
 * Provides fixed login information for demo and first-time use, and tells whether a server and
 * tenant pair is the demo account.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login.Information
{
    public interface ILoginInformationRepository
    {
        ILoginInformation Demo { get; }
        ILoginInformation FirstTime { get; }

        bool IsDemoAccount(string server, string tenant);
    }
}
