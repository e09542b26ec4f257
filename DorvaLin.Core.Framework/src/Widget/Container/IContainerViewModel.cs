/*
 * A container widget whose children can be added at a position, with -1 as the default, or removed
 * by index.
 */
namespace DorvaLin.Core.Framework.Widget.Container {
    public interface IContainerViewModel : IChildOwnerWidgetViewModel, IAutoCreateChildrenWidgetViewModel {

        bool ChildrenVisibilityChanged { get; }

        void AddChild(WidgetViewModel widgetViewModel, int position = -1);

        void RemoveChildAt(int position);

    }

}
