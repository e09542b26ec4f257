namespace DorvaLin.Core.Framework.Common.Controls.Toolbar
{
    /// <summary>
    /// Toolbar item that only separates the items beside it.
    /// </summary>
    public interface ICrossToolbarSeparatorItem : ICrossToolbarItem
    {
    }
}
