/*
 * Carries whether a map popup was opened or closed.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
	public class MapPopupStateEventArgs : EventArgs
	{
		public bool Opened { get; }

		public MapPopupStateEventArgs(bool opened)
		{
			Opened = opened;
		}
	}
}
