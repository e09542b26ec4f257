using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
    /// <summary>
    /// A settings row with an on/off switch over one stored setting: the subclass reads and writes
    /// the setting; the switch shows the stored state.
    /// </summary>
    public abstract class ToggleSettingViewModelBase : WidgetViewModel, IToggleSettingViewModel
    {
        public string Caption { get; set; }

        public bool IsChecked
        {
            get { return LoadSettingValue(); }
            set
            {
                if (LoadSettingValue() == value)
                {
                    return;
                }

                StoreSettingValue(value);
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        protected abstract bool LoadSettingValue();

        protected abstract void StoreSettingValue(bool value);
    }
}
