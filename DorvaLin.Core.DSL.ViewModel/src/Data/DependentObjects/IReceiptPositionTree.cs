namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    /// <summary>
    /// The positions of a receipt, arranged by their position numbers.
    /// </summary>
    public interface IReceiptPositionTree : IPositionTree
    {
    }
}
