/*
 * Declares an internal permission container whose caption is a translation property rather than a
 * plain string.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal
{
    public interface IInternalPermissionContainerViewModel : IContainerViewModel
    {
        TranslationProperty Caption { get; }
    }
}
