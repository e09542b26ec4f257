/*
 * Declares a condition handler that raises change events and is told when it is unloaded.
 */
using System;

namespace DorvaLin.Core.Framework.Condition.Handler
{
	public interface IChangeNotifyingConditionHandler : IConditionHandler
	{
		event EventHandler ValueChanged;
		void OnUnload();
	}
}
