/*
 * Declares an empty, non-inherited marker attribute for classes, structs, enums, interfaces and
 * delegates, applied once.
 */
namespace Microsoft.CodeAnalysis
{
	using System;

	[AttributeUsage(
		AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate,
		Inherited = false,
		AllowMultiple = false)]
	internal sealed class EmbeddedAttribute : Attribute
	{
	}
}
