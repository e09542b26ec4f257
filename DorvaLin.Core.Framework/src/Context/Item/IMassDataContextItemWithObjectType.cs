namespace DorvaLin.Core.Framework.Context.Item
{
    /// <summary>
    /// A mass data context item whose records are all of one object type.
    /// </summary>
    public interface IMassDataContextItemWithObjectType : IMassDataContextItem, IContextItemWithObjectType
    {
    }
}
