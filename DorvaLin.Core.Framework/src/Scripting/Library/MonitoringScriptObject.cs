/*
 * Global "_monitoring" object whose four script-callable hooks have empty bodies, so scripts
 * calling them run with no effect.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	[GlobalScriptObject("_monitoring")]
	public class MonitoringScriptObject : ScriptObjectBase
	{
		[ScriptObjectMethod("init")]
		public void Init() { }

		[ScriptObjectMethod("enterLoopBody")]
		public void EnterLoopBody() { }

		[ScriptObjectMethod("enterFunction")]
		public void EnterFunction() { }

		[ScriptObjectMethod("rethrowUncatchable")]
		public void RethrowUncatchable(object exception) { }
	}
}
