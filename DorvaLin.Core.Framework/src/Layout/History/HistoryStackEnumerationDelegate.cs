/*
 * A callback called for each frame. Like every C# out parameter, stopEnumeration must be assigned
 * before it returns.
 */
namespace DorvaLin.Core.Framework.Layout.History
{
    public delegate void HistoryStackEnumerationDelegate(IFrame frame, out bool stopEnumeration);
}
