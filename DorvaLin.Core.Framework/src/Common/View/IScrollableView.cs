namespace DorvaLin.Core.Framework.Common.View
{
    /// <summary>
    /// Marks a platform view that scrolls its own content.
    /// </summary>
    public interface IScrollableView
    {
    }
}
