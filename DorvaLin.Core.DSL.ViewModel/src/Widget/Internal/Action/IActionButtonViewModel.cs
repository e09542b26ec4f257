/*
 * Declares a bindable action button view model that exposes visibility, an icon and an async
 * command.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action
{
    public interface IActionButtonViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        bool Visible { get; }

        ICrossImage Icon { get; }

        IAsyncCommand Command { get; }
    }
}
