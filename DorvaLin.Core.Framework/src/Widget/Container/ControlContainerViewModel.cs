/*
 * Holds a list of factories for cross-platform controls and empties it on unload before the base
 * unload runs.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.Core.Framework.Widget.Container
{
	public class ControlContainerViewModel : WidgetViewModel
	{
		public IList<Func<ICrossControl>> ControlFactories { get; } = new List<Func<ICrossControl>>();

		public override void OnUnload()
		{
			ControlFactories?.Clear();

			base.OnUnload();
		}
	}
}
