/*
 * Declares an empty internal marker attribute for methods, properties, parameters and return
 * values, which subclasses don't inherit.
 */
namespace System.Runtime.CompilerServices
{
	[AttributeUsage(
	  AttributeTargets.Method | AttributeTargets.Property |
	  AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
	internal sealed class IsReadOnlyAttribute : Attribute
	{
		public IsReadOnlyAttribute() { }
	}
}
