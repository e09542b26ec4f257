/*
 * Kinds of mass data change: reset, append or replace; Reset is the zero value.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public enum MassDataChangedAction
    {
        Reset,
        Append,
        Replace
    }
}
