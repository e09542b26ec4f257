/*
 * Lists the three choices for a time frame: synchronize, clear, or do nothing.
 */
namespace DorvaLin.Core.Storage.LegacySync.Synchronizers
{
    internal enum TimeFrameAction
    {
        Synchronize,
        Clear,
        Nothing
    }
}
