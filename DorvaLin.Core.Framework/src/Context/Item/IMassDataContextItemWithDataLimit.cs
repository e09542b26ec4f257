/*
 * Declares a mass data item with a settable data limit.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithDataLimit : IMassDataContextItem
    {
        int DataLimit { get; set; }
    }
}
