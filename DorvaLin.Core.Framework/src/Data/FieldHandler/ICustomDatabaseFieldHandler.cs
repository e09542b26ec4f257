namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A field handler for a field that is stored in the database, either an existing field it
    /// extends or one it replaces, rather than a field computed from others.
    /// </summary>
    public interface ICustomDatabaseFieldHandler : IVirtualFieldHandler
    {
    }
}
