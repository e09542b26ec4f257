/*
 * Event signature for a context item whose data object source was replaced. The arguments carry
 * the GUID of the previous source, so handlers can tell what was replaced.
 */
using System;

namespace DorvaLin.Core.Framework.Context.Item
{
   public delegate void DataObjectSourceReplacedEventHandler(IContextItemWithDataObjectSource contextItem,
                                                             DataObjectSourceReplacedEventArgs eventArgs);

   public class DataObjectSourceReplacedEventArgs : EventArgs
   {
      public DataObjectSourceReplacedEventArgs(LorleRix.DomainEntity.GUID previousSourceGuid)
      {
         PreviousSourceGuid = previousSourceGuid;
      }

      public LorleRix.DomainEntity.GUID PreviousSourceGuid { get; }
   }
}
