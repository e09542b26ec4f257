/*
 * An empty container view model whose behaviour comes entirely from ContainerViewModel over base
 * widget definitions.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.Framework.Widget.Extensions
{
    internal class ExtensionFormContentContainerViewModel : ContainerViewModel<IBaseWidgetDefinition>
    {
        public ExtensionFormContentContainerViewModel()
        {
        }
    }
}
