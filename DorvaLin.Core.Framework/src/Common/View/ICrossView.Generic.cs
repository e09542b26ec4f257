/*
 * Cross view typed by its platform view; TPlatformView is covariant because it is only read.
 */
namespace DorvaLin.Core.Framework.Common.View
{
    public interface ICrossView<out TPlatformView> : ICrossView
    {
        TPlatformView PlatformView { get; }
    }
}
