/*
 * Event data carrying the sync configuration whose execution state changed, along with the new
 * state; both values are read-only.
 */
using System;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
  public class SyncExecutionStateChangedEventArgs : EventArgs
  {
    public SyncConfig Config { get; }
    public SyncExecutionState NewState { get; }

    public SyncExecutionStateChangedEventArgs(SyncConfig config, SyncExecutionState newState)
    {
      Config = config;
      NewState = newState;
    }
  }
}
