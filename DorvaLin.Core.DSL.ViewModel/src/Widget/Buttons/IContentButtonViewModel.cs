/*
 * A tappable button widget view model with an icon and a caption, each with its own visibility
 * flag, raising property change notifications for binding.
 */
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Buttons
{
    public interface IContentButtonViewModel : IWidgetViewModel, INotifyPropertyChanged
    {    
        ICrossImage Icon { get; }
        bool IconVisible { get; }     
        string Caption { get; }
        bool CaptionVisible { get; }
        ICommand TapCommand { get; }            
    }
}
