/*
 * Adapts either an ICommand or an Action into the Java-side click listener that RadialMenuItem
 * expects.
 */
using System;
using System.Windows.Input;
using Java.Lang;
using DorvaLin.Android.Core.RadialMenu.Controls;

namespace DorvaLin.Android.Core.RadialMenu
{
	public sealed class OnRadialMenuItemClickListener : Java.Lang.Object, RadialMenuItem.IOnRadialMenuItemClickListener
	{
		private readonly ICommand _command;
		private readonly Action _action;
		
		public OnRadialMenuItemClickListener()
		{
		}

		public OnRadialMenuItemClickListener(Action action)
		{
			_action = action;
		}

		public OnRadialMenuItemClickListener(ICommand command)
		{
			_command = command;
		}

		public void OnMenuItemClick()
		{
			// A command takes precedence over an action. It is executed with a null parameter and
			// without a CanExecute check. With the parameterless constructor, a click does
			// nothing.
			if (_command != null)
			{
				_command.Execute(null);
			}
			else
			{
				_action?.Invoke();
			}
		}
	}
}
