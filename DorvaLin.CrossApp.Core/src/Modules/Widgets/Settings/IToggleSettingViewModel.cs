/*
 * Bindable toggle setting with a caption and a readable, writable IsChecked state.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings
{
    public interface IToggleSettingViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        string Caption { get; }

        bool IsChecked { get; set; }
    }
}
