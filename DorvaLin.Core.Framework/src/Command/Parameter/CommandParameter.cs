using System;

namespace DorvaLin.Core.Framework.Command.Parameter
{
	/// <summary>
	/// Optional attribute that can be used to annotate <see cref="CommandParameters"/> properties
	/// with providing the parameter name as represented in the command definitions.
	/// </summary>
	public sealed class CommandParameterAttribute : Attribute
	{
		/// <summary>
		/// Get or set the name of a command parameter.
		/// If a <see cref="CommandParameters"/> declares properties with <see cref="CommandParameterAttribute"/> annotation,
		/// the value of the <see cref="Name"/> property will be set as the property's value if the parameter as described by
		/// <see cref="Name"/> is declared in the command definition and is supplied at the command execution.
		/// </summary>
		public string Name { get; set; }
	}

	/// <summary>
	/// Abstract base class for command parameters objects.
	/// These hold the evaluated parameters for <see cref="Handler.CommandHandler"/> instances
	/// as defined in the <i>command definitions</i>.
	/// </summary>
	public abstract class CommandParameters
	{
		/// <summary>
		/// Subclasses must keep a parameterless constructor, because the factory creates them
		/// through Activator.CreateInstance.
		/// </summary>
		protected CommandParameters()
		{
		}
	}
}
