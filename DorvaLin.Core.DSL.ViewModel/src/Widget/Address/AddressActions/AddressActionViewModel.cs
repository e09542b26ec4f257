/*
 * Defines what each address action must supply: an icon, a visibility flag, a command to run, and
 * a hook for when the view reappears.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    public abstract class AddressActionViewModel : BaseViewModel
    {
        public abstract ICrossImage Icon { get; }
        public abstract bool Visibility { get; }
        public abstract ICommand ExecuteCommand { get; }
        public abstract void OnShownAgain();
    }
}
