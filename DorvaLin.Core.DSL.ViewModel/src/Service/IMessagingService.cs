namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Opens an e-mail draft for the user.
    /// </summary>
    public interface IMessagingService
    {
        /// <summary>
        /// "Are the email draft fucntionality available and the settings are correctly configured"
        /// </summary>
        bool CanSendEmail { get; }
        
        /// <summary>
        /// Check CanSendEmail before calling this method.
        /// </summary>
        void SendEmail(string emailAddress);
    }
}
