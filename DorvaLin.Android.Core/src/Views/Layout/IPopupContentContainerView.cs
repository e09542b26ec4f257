/*
 * Lets a popup container report whether it requires a focus workaround.
 */
namespace DorvaLin.Android.Core.Views.Layout
{
    internal interface IPopupContentContainerView
    {
        #region Properties

        bool RequiresFocusWorkaround { get; }

        #endregion
    }
}
