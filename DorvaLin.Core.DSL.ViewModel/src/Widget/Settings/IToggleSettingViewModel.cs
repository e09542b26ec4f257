using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
    /// <summary>
    /// Contains a yet not updated value of the toggle setting, to have it until the app is available again.
    /// </summary>
    public interface IToggleSettingViewModel : IBaseViewModel
    {
        /// <summary>
        /// Caption on the settings screen
        /// </summary>
        string Caption { get; }
        /// <summary>
        /// Does the toggle-switch is "on" / "yes"?
        /// </summary>
        bool IsChecked { get; set; }
    }
}
