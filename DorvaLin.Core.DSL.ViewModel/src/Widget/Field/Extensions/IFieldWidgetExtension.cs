/*
 * Declares attach and detach hooks for a field widget extension.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions
{
    public interface IFieldWidgetExtension
    {
        void OnFieldAttached(ICoreDataObject coreDataObject);

        void OnFieldDetached();
    }
}
