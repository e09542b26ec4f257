namespace DorvaLin.Core.Framework.Common.View
{
    /// <summary>
    /// Marks a platform view that fills the height it is given rather than measuring a height of
    /// its own.
    /// </summary>
    public interface IFillerView
    {
    }
}
