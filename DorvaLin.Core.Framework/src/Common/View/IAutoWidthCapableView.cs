/*
 * View whose AutoWidth mode can be switched on or off.
 */
namespace DorvaLin.Core.Framework.Common.View
{
    public interface IAutoWidthCapableView
    {
        bool AutoWidth { get; set; }
    }
}
