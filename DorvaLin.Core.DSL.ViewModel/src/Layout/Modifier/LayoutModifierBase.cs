/*
 * Empty default implementations of the layout modifier hooks, so a derived modifier overrides only
 * the notifications it acts on and inherits no-ops for the rest.
 */
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
	public abstract class LayoutModifierBase : ILayoutModifier
	{
		public virtual void OnDisplayClassChange(IManipulableWindow window, LayoutInfo layoutInfo, DisplayClass previousDisplayClass)
		{
		}

		public virtual void OnBeforeNavigateInTab(ITab tab, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
		{
			// do nothing
		}

		public virtual void OnAfterNavigateInTab(ITab tab, IFrame targetFrame, NavigationRequest navigationRequest,
			LayoutInfo layoutInfo)
		{
		}

		public virtual void OnAfterNavigateBack(IManipulableTab tab, LayoutInfo layoutInfo)
		{
		}

		public virtual void OnAfterNavigateInFrame(IFrame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
		{
		}

		/// <summary>
		/// By default a new form container is left untouched; FlexibleLayoutModifier overrides this
		/// to hide it.
		/// </summary>
		public virtual void OnCreateNewFormContainer(ILayoutableFrame frame, ILayoutableFormContainer formContainer)
		{
		}

		public virtual void OnLayoutFrame(ILayoutableFrame frame, LayoutInfo layoutInfo)
		{
		}

		/// <summary>
		/// The default yields no caption. DisplayedTabCaptionModifier overrides it, and its own
		/// resolution can still end with null.
		/// </summary>
		public virtual TabCaption ResolveTabCaption(ITab tab, IHistoryStack tabHistory)
		{
			return null;
		}
	}
}
