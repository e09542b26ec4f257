/*
 * Event payload holding the data object that existed before a replacement, stored as given without
 * checks.
 */
using System;

using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public class DataObjectReplacedEventArgs : EventArgs
	{
		public ICoreDataObject PreviousObject { get; }

		public DataObjectReplacedEventArgs(ICoreDataObject previousObject)
		{
			PreviousObject = previousObject;
		}

	}
}
