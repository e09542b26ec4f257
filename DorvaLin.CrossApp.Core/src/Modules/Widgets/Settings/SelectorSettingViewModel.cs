using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings
{
    /// <summary>
    /// A settings row of the settings screen: its value is read on each access, and the select
    /// command runs the row's own selection, after which the shown value is refreshed.
    /// </summary>
    internal sealed class SelectorSettingViewModel : BaseViewModel, ISelectorSettingViewModel
    {
        private readonly Func<string> _displayValue;

        public string Caption { get; }

        public string DisplayValue => _displayValue();

        public IAsyncCommand SelectCommand { get; }

        public SelectorSettingViewModel(string caption, Func<string> displayValue, Func<Task> select)
        {
            Caption = caption;
            _displayValue = displayValue;
            SelectCommand = new AsyncCommand(async () =>
            {
                await select();
                OnPropertyChanged(nameof(DisplayValue));
            });
        }
    }
}
