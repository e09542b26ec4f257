/*
 * An action button whose command and icon are fixed by the caller. It is visible from
 * construction, and Visible can be switched later with change notification.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action
{
    public class CustomActionButtonViewModel : BaseViewModel, IActionButtonViewModel
    {
        private bool _visible;
        
        public bool Visible
        {
            get => _visible;
            set {
                _visible = value;
                OnPropertyChanged();
            }
        }
        
        public ICrossImage Icon { get; }
        public IAsyncCommand Command { get; }

        public CustomActionButtonViewModel(IAsyncCommand command, ICrossImage icon)
        {
            Command = command;
            Icon = icon;
            Visible = true;
        }
    }
}
