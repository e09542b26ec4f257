namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    /// <summary>
    /// Handles the Open-Card-Scanner-Button-Actions
    /// </summary>
    public interface ICardScannerOpeningService
    {
        /// <summary>
        /// Opens the card scanner without filling in all information
        /// </summary>
        void OpenCardScanner(CardScannerOpeningParameters cardScannerOpeningParameters);
        /// <summary>
        /// Opens the card scanner in the app store or triggers the silently download
        /// </summary>
        void OpenCardScannerInStore();
        /// <summary>
        /// True if the card scanner app is installed, or in silently install progress
        /// </summary>
        bool IsCardScannerInstalled { get; }
    }
}
