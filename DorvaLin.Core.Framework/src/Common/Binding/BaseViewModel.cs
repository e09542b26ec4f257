using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorvaLin.Core.Framework.Common.Binding
{
    /// <summary>
    /// Base of the bindable view models: raises PropertyChanged for the named property and gives
    /// subclasses the OnUnload hook to release what they hold.
    /// </summary>
    public abstract class BaseViewModel : IBaseViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnUnload()
        {
        }
    }
}
