/*
 * Extends IWindow with its tabs typed as IManipulableTab; ILayoutModifier's display class hook
 * receives the window through this type.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.NavigationBar;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IManipulableWindow : IWindow
	{
		IEnumerable<IManipulableTab> ManipulableTabs { get; }
	}
}
