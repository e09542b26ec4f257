/*
 * Declares hooks for adjusting layout: on display class change, before and after navigating in a
 * tab, after navigating back, after navigating in a frame, on creating a form container, and on
 * laying out a frame. It also resolves a tab's caption from its history. Hooks that change layout
 * receive the manipulable or layoutable interfaces, which add setters and history access the plain
 * interfaces lack.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Layout.NavigationBar;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
	public interface ILayoutModifier
	{
		void OnDisplayClassChange(IManipulableWindow window, LayoutInfo layoutInfo, DisplayClass previousDisplayClass);

		void OnBeforeNavigateInTab(ITab tab, NavigationRequest navigationRequest, LayoutInfo layoutInfo);
		void OnAfterNavigateInTab(ITab tab, IFrame targetFrame, NavigationRequest navigationRequest, LayoutInfo layoutInfo);

		void OnAfterNavigateBack(IManipulableTab tab, LayoutInfo layoutInfo);

		void OnAfterNavigateInFrame(IFrame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo);

		void OnCreateNewFormContainer(ILayoutableFrame frame, ILayoutableFormContainer formContainer);

		void OnLayoutFrame(ILayoutableFrame frame, LayoutInfo layoutInfo);

		TabCaption ResolveTabCaption(ITab tab, IHistoryStack tabHistory);
	}
}
