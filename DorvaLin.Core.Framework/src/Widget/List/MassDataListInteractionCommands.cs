/*
 * Holds two commands for a list, one for item selection and one for opening a radial menu, set
 * once in the constructor and read-only afterwards.
 */
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Widget.List
{
	public class MassDataListInteractionCommands
	{
		public ICommand ItemSelectedCommand { get; }
		public ICommand OpenRadialMenuCommand { get; }

		public MassDataListInteractionCommands(ICommand itemSelectedCommand, ICommand openRadialMenuCommand)
		{
			ItemSelectedCommand = itemSelectedCommand;
			OpenRadialMenuCommand = openRadialMenuCommand;
		}
	}
}
