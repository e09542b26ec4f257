/*
 * Bindable setting row with a caption, the current value as display text, and an async select
 * command.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings
{
    public interface ISelectorSettingViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        string Caption { get; }

        string DisplayValue { get; }

        IAsyncCommand SelectCommand { get; }
    }
}
