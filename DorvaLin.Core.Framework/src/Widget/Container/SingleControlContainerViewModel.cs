/*
 * Wraps one control factory given at construction; unloading sets it to null through the private
 * setter, which raises PropertyChanged for ControlFactory.
 */
using System;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.Core.Framework.Widget.Container
{
	public class SingleControlContainerViewModel : WidgetViewModel
	{
		private Func<ICrossControl> _controlFactory;

		public Func<ICrossControl> ControlFactory
		{
			get
			{
				return _controlFactory;
			}
			private set
			{
				_controlFactory = value;
				OnPropertyChanged(nameof(ControlFactory));
			}
		}

		public SingleControlContainerViewModel(Func<ICrossControl> controlFactory)
		{
			// Assigns the field directly, so construction raises no PropertyChanged.
			_controlFactory = controlFactory;
		}

		public override void OnUnload()
		{
			ControlFactory = null;

			base.OnUnload();
		}
	}
}
