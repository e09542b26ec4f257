using Android.Views;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget
{
    /// <summary>
    /// A widget view that hosts the Android views of its child widgets; the widget view factory hands them over
    /// through SetChildren.
    /// </summary>
    public interface IChildOwnerWidgetView : IChildOwnerWidgetViewBase<View>
    {
    }
}
