/*
 * Extends ITab with a manipulable history stack, a history manipulator factory, and showing the
 * current frame in a direction with optional animation.
 */
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IManipulableTab : ITab
	{
		IManipulableHistoryStack History { get; }

		IHistoryManipulator CreateHistoryManipulator();

		void ShowCurrentFrame(NavigationDirection direction, bool animate, LayoutInfo layoutInfo);
	}
}
