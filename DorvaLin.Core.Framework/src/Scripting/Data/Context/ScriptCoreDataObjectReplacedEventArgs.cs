/*
 * Carries the data object before and after a replacement, as two read-only values set once in the
 * constructor.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
	public class ScriptCoreDataObjectReplacedEventArgs
	{
		public ScriptCoreDataObjectReplacedEventArgs(ICoreDataObject oldDataObject, ICoreDataObject newDataObject)
		{
			OldDataObject = oldDataObject;
			NewDataObject = newDataObject;
		}

		public ICoreDataObject OldDataObject { get; }

		public ICoreDataObject NewDataObject { get; }
	}
}
