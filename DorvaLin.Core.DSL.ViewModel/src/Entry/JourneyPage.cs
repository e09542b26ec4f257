namespace DorvaLin.Core.DSL.ViewModel.Entry
{
    public enum JourneyPage
    {
        /// <summary>
        /// Welcome Screen, showing the introductions of certain usage features
        /// </summary>
        Introduction,
        /// <summary>
        /// Regular Login screen 
        /// </summary>
        Login,
        /// <summary>
        /// First Time User Login Screen
        /// </summary>
        FirstTimeLogin,
        /// <summary>
        /// QR Page Screen
        /// </summary>
        QRPage
    }
}
