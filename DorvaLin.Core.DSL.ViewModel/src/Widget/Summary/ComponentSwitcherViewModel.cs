/*
 * A container view model typed to the component switcher definition and marked as owning inlined
 * child widgets; it declares no members of its own.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class ComponentSwitcherViewModel : ContainerViewModel<IComponentSwitcherDefinition>, IInlinedChildOwnerWidgetViewModel
    {
    }
}
