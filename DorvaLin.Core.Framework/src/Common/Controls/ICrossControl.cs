/*
 * Base control contract holding one settable Visible flag, inherited by the label, list, panel,
 * header and other control interfaces.
 */
namespace DorvaLin.Core.Framework.Common.Controls
{
    public interface ICrossControl
    {
        bool Visible { get; set; }
    }
}
