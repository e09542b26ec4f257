using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
  public class SyncDetailsViewModel : BaseViewModel
  {
    public bool MessageVisible => !string.IsNullOrEmpty(HintMessage);

    public string HintMessage { get; }

    /// <summary>
    /// The total amount of records that should be saved offline.
    /// It is never smaller than the sum of the records of all sets.
    /// </summary>
    public int TotalCapacity { get; }

    public IReadOnlyList<SyncSetInfo> Sets { get; }

    public SyncDetailsViewModel(string hintMessage, int totalCapacity, IReadOnlyList<SyncSetInfo> sets)
    {
      HintMessage = hintMessage;
      Sets = sets;
      // The capacity is raised to the sum of all set records, so the sets never add up to more
      // than the total. With a null Sets list, the capacity given to the constructor is used as
      // is.
      TotalCapacity = Math.Max(totalCapacity, Sets?.Sum(item => item.NumRecords) ?? 0);
    }
  }
}
