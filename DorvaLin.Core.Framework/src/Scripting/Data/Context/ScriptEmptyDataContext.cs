/*
 * A data context with no items. ContextItems is always empty, and every lookup fails with a
 * default value. The Added and Removed events discard their handlers, so subscribers are never
 * called and there is nothing to unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
	public class ScriptEmptyDataContext : IScriptDataContext, IDisposable
	{
		public IEnumerable<IScriptDataContextItem> ContextItems => Enumerable.Empty<IScriptDataContextItem>();

		public event EventHandler<IScriptDataContextItem> Removed
		{
			add { }
			remove { }
		}

		public event EventHandler<IScriptDataContextItem> Added
		{
			add { }
			remove { }
		}

		public bool TryGetContextItem<T>(string name, out T contextItem) where T : IScriptDataContextItem
		{
			contextItem = default(T);
			return false;
		}

		public void Dispose()
		{
		}
	}
}
