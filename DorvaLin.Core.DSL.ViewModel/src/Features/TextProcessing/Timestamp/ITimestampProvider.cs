namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.Timestamp
{
    /// <summary>
    /// Supplies the timestamp inserted into text.
    /// </summary>
    public interface ITimestampProvider
    {
        /// <summary>
        /// returns the current date timestamp
        /// </summary>
        /// <returns>
        /// e.g. '01.07.2020'
        /// </returns>
        string GetCurrentTimestamp();
    }
}
