/*
 * Adds a settable Visibility flag to a view model; listing INotifyPropertyChanged again adds
 * nothing, since IBaseViewModel already inherits it.
 */
using System.ComponentModel;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public interface IViewModelWithVisibility : IBaseViewModel, INotifyPropertyChanged
    {
        bool Visibility { get; set; }
    }
}
