/*
 * Holds a sync set's display name, status text, color and record count. The view model sums the
 * record counts, and the renderer draws each set.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
  public class SyncSetInfo
  {
    public string Name { get; }
    public string Status { get; }
    public Color Color { get; }
    public int NumRecords { get; }

    public SyncSetInfo(string name, string status, Color color, int numRecords)
    {
      Name = name;
      Status = status;
      Color = color;
      NumRecords = numRecords;
    }
  }
}
