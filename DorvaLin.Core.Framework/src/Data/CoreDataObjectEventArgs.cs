/*
 * Event data that carries the single core data object an event concerns, stored as given.
 */
using System;

namespace DorvaLin.Core.Framework.Data {
	public class CoreDataObjectEventArgs : EventArgs {
		public ICoreDataObject CoreDataObject { get; }

		public CoreDataObjectEventArgs(ICoreDataObject coreDataObject) {
			CoreDataObject = coreDataObject;
		}
	}
}
