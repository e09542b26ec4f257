using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// A widget together with the platform view that shows it.
    /// </summary>
    public interface ICrossWidget<out TPlatformView> : ICrossWidget, ICrossView<TPlatformView>
    {
    }
}
