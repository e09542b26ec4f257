/*
 * Attribute that tags a property with a name, set by its constructor and read-only afterward.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ScriptMapPropertyAttribute : Attribute
	{
		public string Name { get; }
		public ScriptMapPropertyAttribute(string name)
		{
			this.Name = name;
		}
	}
}
