/*
 * Marker attribute, carrying no data, that may only be applied to classes.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ScriptMapAttribute : Attribute
	{
	}
}
