namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Represents the states that a synchronization can be in
    /// </summary>
    public enum SyncExecutionState
    {
        /// <summary>
        /// Running is the only non-final state; Succeeded and Failed end a sync.
        /// </summary>
        Running,
        Succeeded,
        Failed
    }
}
