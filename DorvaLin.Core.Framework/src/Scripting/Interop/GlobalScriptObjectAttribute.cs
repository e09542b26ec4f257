/*
 * Attribute that stores one global object name string; the script library classes tag themselves
 * with it, for example "session".
 */
using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
	public class GlobalScriptObjectAttribute : Attribute
	{
		public string GlobalObjectName { get; }

		public GlobalScriptObjectAttribute(string globalObjectName)
		{
			GlobalObjectName = globalObjectName;
		}
	}
}
