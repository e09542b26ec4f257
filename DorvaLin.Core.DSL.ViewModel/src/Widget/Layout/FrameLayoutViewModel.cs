/*
 * Types a plain container view model by frame layout definition and, unlike its siblings, supplies
 * no layouter.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class FrameLayoutViewModel : ContainerViewModel<IFrameLayoutDefinition>
	{
	}
}
