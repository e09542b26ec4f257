/*
 * Toolbar entry base with its own Visible flag and accessibility id; it does not derive from
 * ICrossControl.
 */
namespace DorvaLin.Core.Framework.Common.Controls.Toolbar
{
    public interface ICrossToolbarItem
    {
        bool Visible { get; set; }

        string AccessibilityId { get; }
    }
}
