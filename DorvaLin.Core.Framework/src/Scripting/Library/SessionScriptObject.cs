/*
 * Global "session" object whose one property reads the current backend language at each access
 * instead of storing it.
 */
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.Backend;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	[GlobalScriptObject("session")]
	public class SessionScriptObject : ScriptObjectBase
	{
		[ScriptObjectProperty("language")]
		public string Language => BackendLanguageResolver.Current.Language;
	}
}
