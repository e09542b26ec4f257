namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// Marks a virtual field handler that keeps state of its own: the handler repository hands out
    /// a new instance of it on every request instead of sharing the registered one.
    /// </summary>
    public interface IStatefulVirtualFieldHandler
    {
    }
}
