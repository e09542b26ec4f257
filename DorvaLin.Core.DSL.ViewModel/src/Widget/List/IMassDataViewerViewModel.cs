/*
 * Declares the base mass data viewer contract: a bindable widget view model with visibility, a
 * caption, a mass data message and a section selection command.
 */
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IMassDataViewerViewModel : IWidgetViewModel, IViewModelWithVisibility, INotifyPropertyChanged
    {
        string Caption { get; }

        MassDataMessage Message { get; }

        ICommand SelectSectionCommand { get; }
    }
}
