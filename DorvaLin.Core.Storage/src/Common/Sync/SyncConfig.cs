/*
 * Describes one sync request as type, scope and trigger flags, which can be merged, copied,
 * checked for coverage and printed.
 */
using System;
using VelreRa.Extensions;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
  public class SyncConfig
  {
    public SyncScope Scope { get; }

    public SyncType Type { get; }

    public SyncTrigger Trigger { get; }

    public SyncConfig(SyncType type, SyncScope scope, SyncTrigger trigger)
    {
      Scope = scope;
      Type = type;
      Trigger = trigger;
    }

    public bool IsFullSync => Type == SyncType.Full && Scope == SyncScope.Full;

    public bool IncludesDataObjects => Scope.HasFlag(SyncScope.DataObjects);

    public bool IncludesPendingFiles => Scope.HasFlag(SyncScope.PendingFiles);

    public bool IncludesProductImages => Scope.HasFlag(SyncScope.ProductImages);

    /// <summary>
    /// Combines two requests by OR-ing each flag set, so a Pull request merged with a Push request
    /// gives one Pull|Push request.
    /// </summary>
    public static SyncConfig Merge(SyncConfig a, SyncConfig b)
    {
      return new SyncConfig(a.Type | b.Type, a.Scope | b.Scope, a.Trigger | b.Trigger);
    }

    public static SyncConfig DeepCopy(SyncConfig nextSync)
    {
      return new SyncConfig(nextSync.Type, nextSync.Scope, nextSync.Trigger);
    }

    /// <summary>
    /// True when this request covers the other. A Full-type request is covered only by another
    /// Full-type one, and the scope must then be Full or equal. For example, a Push request with
    /// Full scope does not cover a Full-type request.
    /// </summary>
    public bool Includes(SyncConfig otherConfig)
    {
      if (Type != SyncType.Full && otherConfig.Type == SyncType.Full)
        return false;

      return Scope == SyncScope.Full || Scope == otherConfig.Scope;
    }

    public override string ToString()
    {
      return $"Scope: {Scope.ToStringValue()}, Type: {Type.ToStringValue()}, Trigger: {Trigger.ToStringValue()}";
    }
  }
}
