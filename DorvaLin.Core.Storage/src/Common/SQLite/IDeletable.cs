namespace DorvaLin.Core.Storage.Common.SQLite
{
    /// <summary>
    /// Marks a table model whose rows the connection wrapper can delete in bulk by instance.
    /// </summary>
    public interface IDeletable
    {
    }
}
