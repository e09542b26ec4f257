namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
    /// <summary>
    /// Storage strategy for the local copies of checked-out documents.
    /// </summary>
    public interface IDocumentCheckoutStorageStrategy : IDocumentStorageStrategy
    {
    }
}
