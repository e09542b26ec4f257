/*
 * Extends INotifyPropertyChanged with one OnUnload method, so a view model both reports property
 * changes and can be told to unload.
 */
using System.ComponentModel;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public interface IBaseViewModel : INotifyPropertyChanged
    {
        void OnUnload();
    }
}
