namespace DorvaLin.Core.Framework.Data.ValueType
{
    /// <summary>
    /// Marks a complex array value of a data field, whatever the type of its items.
    /// </summary>
    public interface IArrayValue
    {
    }
}
