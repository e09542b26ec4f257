/*
 * Declares a holder of one part with async load, context and reload steps for itself and its
 * content, and an unload.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts
{
    public interface IPartHolder
    {
        PartViewModel Part { get; }

        Task LoadInitialAsync();

        Task ApplyContext();

        Task ReloadAsync();

        Task ContentLoadInitialAsync();

        Task ContentApplyContextAsync();

        void OnUnload();
    }
}
