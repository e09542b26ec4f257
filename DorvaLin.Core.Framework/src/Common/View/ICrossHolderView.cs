/*
 * Cross view that takes a content view of its own platform view type.
 */
namespace DorvaLin.Core.Framework.Common.View
{
    public interface ICrossHolderView<TPlatformView> : ICrossView<TPlatformView>
    {
        void SetContentView(TPlatformView contentView);
    }
}
