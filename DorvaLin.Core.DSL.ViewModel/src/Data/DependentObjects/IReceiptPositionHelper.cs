namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    /// <summary>
    /// The fields of receipt positions, and the building of their tree.
    /// </summary>
    public interface IReceiptPositionHelper : IPositionHelper<IReceiptPositionTree>
    {
    }
}
