/*
 * Represents one row in a multiple-choice selector: a caption, an optional icon, and Selected and
 * Enabled flags that raise change notifications when set. Tapping the row runs the command
 * supplied by the owning selector, with this row as the parameter, so the selector decides what a
 * tap does.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector
{
    public class MultipleChoiceSelectorItemViewModel : BaseViewModel
    {
        private readonly System.Windows.Input.ICommand _onItemSelectedCommand;
        private bool _selected;

        public MultipleChoiceSelectorItemViewModel(
            bool selected,
            string caption,
            ICrossImage icon,
            System.Windows.Input.ICommand onItemSelectedCommand)
        {
            _selected = selected;
            _onItemSelectedCommand = onItemSelectedCommand;
            Caption = caption;
            Icon = icon;
        }

        public string Caption { get; }

        public ICrossImage Icon { get; }
        public bool IsIconVisible => Icon != null;

        /// <summary>
        /// Built anew on each get; it passes the row itself so the owner knows which row to toggle.
        /// </summary>
        public System.Windows.Input.ICommand SelectedCommand => new SimpleCommand(() => { _onItemSelectedCommand.Execute(this); });

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Notifies even when the value does not change.
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        /// <summary>
        /// Rows start enabled; the owning selector disables unselected rows once its selection cap
        /// is reached.
        /// </summary>
        private bool _enabled = true;

        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }
    }
}
