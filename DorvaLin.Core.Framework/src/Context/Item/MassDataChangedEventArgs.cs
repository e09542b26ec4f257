/*
 * Event payload describing how mass data changed (reset, append or replace), with the new items
 * where relevant; instances come only from the internal factories, since the constructor is
 * private.
 */
using System;

using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public class MassDataChangedEventArgs : EventArgs
	{
		public MassDataChangedAction Action { get; }
		public ICoreMassData NewItems { get; }

		#region Factories

		/// <summary>
		/// Reset carries no items, so NewItems is null for handlers.
		/// </summary>
		internal static MassDataChangedEventArgs CreateReset() => new MassDataChangedEventArgs(MassDataChangedAction.Reset, null);

		internal static MassDataChangedEventArgs CreateAppend(ICoreMassData appendedCoreMassData) => new MassDataChangedEventArgs(MassDataChangedAction.Append, appendedCoreMassData);

		internal static MassDataChangedEventArgs CreateReplace(ICoreMassData replacingCoreMassData) => new MassDataChangedEventArgs(MassDataChangedAction.Replace, replacingCoreMassData);

		#endregion Factories

		private MassDataChangedEventArgs(MassDataChangedAction action, ICoreMassData newItems)
		{
			Action = action;
			NewItems = newItems;
		}
	}
}
