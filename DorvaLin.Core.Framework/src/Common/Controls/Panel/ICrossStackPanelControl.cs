/*
 * Control with a settable float spacing between its stacked items.
 */
namespace DorvaLin.Core.Framework.Common.Controls.Panel
{
    public interface ICrossStackPanelControl : ICrossControl
    {
        float ItemSpacing { get; set; }
    }
}
