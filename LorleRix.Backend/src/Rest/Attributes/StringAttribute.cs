/*
 * Attaches one string to a class, fixed at construction.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
	/// <summary>
	/// AllowMultiple defaults to false, allowing one per class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class StringAttribute : Attribute
	{
		#region Properties

		public string Value { get; private set; }

		#endregion

		#region Constructors

		public StringAttribute(string value)
		{
			Value = value;
		}

		#endregion
	}
}
