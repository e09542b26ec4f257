/*
 * Supplies the current timestamp as a string.
 */
namespace DorvaLin.Core.DSL.ViewModel.Timestamp
{
    public interface ITimestampProvider
    {
        string GetCurrentTimestamp();
    }
}
