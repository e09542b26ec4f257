/*
 * Names three outcomes for a time frame (synchronize, clear or do nothing), visible only inside
 * this assembly.
 */
namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal enum TimeFrameAction
    {
        Synchronize, 
        Clear, 
        Nothing
    }
}
