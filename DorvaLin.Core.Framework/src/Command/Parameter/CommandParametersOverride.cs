using DorvaLin.Core.Framework.Command.Handler;

namespace DorvaLin.Core.Framework.Command.Parameter
{
	/// <summary>
	/// Delegate type that serves as representing an override action on an instance of command parameters
	/// of type <typeparamref name="TCommandParameters"/>.
	/// This serves as the type of the third parameter to <see cref="ICommandHandlerFactory.Create"/> functions
	/// supporting command parameter overriding.
	/// </summary>
	/// <typeparam name="TCommandParameters">
	/// Concrete type of command parameters supported by <see cref="CommandParametersOverride{TCommandParameters}"/>.
	/// </typeparam>
	/// <param name="commandParameters">Value of type <typeparamref name="TCommandParameters"/> to apply an override
	/// operation on.</param>
	public delegate void CommandParametersOverride<in TCommandParameters>(TCommandParameters commandParameters)
		where TCommandParameters : CommandParameters;
}
