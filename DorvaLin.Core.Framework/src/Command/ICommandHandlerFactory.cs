using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.Framework.Command
{
	/// <summary>
	/// Every Create overload returns null instead of throwing when the command is unknown, no
	/// handler type resolves, or the handler cannot be built. Parameter filling failures do not
	/// make it null; the handler is then created with null or default parameters.
	/// </summary>
	public interface ICommandHandlerFactory
	{
		/// <summary>
		/// Create an instance of <see cref="ICommandHandler"/> based upon <paramref name="commandId"/> and the
		/// given <paramref name="executionContext"/>.
		/// This operation will return a null value in case the <paramref name="commandId"/> does not denote a known
		/// command, or the command handler could not have been initialized for various reasons,
		/// such as errors during type construction or sourcing the command parameters from the
		/// <paramref name="executionContext"/>.
		/// </summary>
		/// <param name="commandId">Id of the command to construct the handler for.</param>
		/// <param name="executionContext">Action execution context instance to provide availability checking and
		/// execution of the constructed <see cref="ICommandHandler"/> instance.</param>
		/// <returns>Instance of <see cref="ICommandHandler"/> for the given <paramref name="commandId"/> and
		/// execution context, or a null value in case an error occurred.</returns>
		ICommandHandler Create(string commandId, ICommandExecutionContext executionContext);

		/// <summary>
		/// Create an instance of <see cref="ICommandHandler"/> based upon <paramref name="commandId"/> and the
		/// given <paramref name="executionContext"/>, while also overriding command parameters via
		/// the <paramref name="parametersOverride"/> action.
		/// This operation will return a null value in case the <paramref name="commandId"/> does not denote a known
		/// command, or the command handler could not have been initialized for various reasons,
		/// such as errors during type construction or sourcing the command parameters from the
		/// <paramref name="executionContext"/>.
		/// </summary>
		/// <param name="commandId">Id of the command to construct the handler for.</param>
		/// <param name="executionContext">Action execution context instance to provide availability checking and
		/// execution of the constructed <see cref="ICommandHandler"/> instance.</param>
		/// <param name="parametersOverride">Command parameters override action that is applied on an instance of
		/// type <typeparamref name="TCommandParameters"/>.</param>
		/// <typeparam name="TCommandParameters">Concrete type of command parameters that supports the
		/// <paramref name="parametersOverride"/> action.</typeparam>
		/// <returns>Instance of <see cref="ICommandHandler"/> for the given <paramref name="commandId"/> and
		/// execution context, or a null value in case an error occurred.</returns>
		ICommandHandler Create<TCommandParameters>(string commandId, ICommandExecutionContext executionContext,
			CommandParametersOverride<TCommandParameters> parametersOverride)
			where TCommandParameters : CommandParameters;

		/// <summary>
		/// Create an instance of <see cref="ICommandHandler"/> based upon the given <paramref name="commandDefinition"/>
		/// and the given <paramref name="executionContext"/>.
		/// This operation will return a null value in case the command handler could not have been initialized for
		/// various reasons, such as errors during type construction or sourcing the command parameters from the
		/// <paramref name="executionContext"/>.
		/// </summary>
		/// <param name="commandDefinition">Instance of <see cref="CommandDefinition"/> describing the command to
		/// construct the command handler instance for.</param>
		/// <param name="executionContext">
		/// Action execution context instance to provide availability checking and
		/// execution of the constructed <see cref="ICommandHandler"/> instance.</param>
		/// <returns>Instance of <see cref="ICommandHandler"/> for the given <paramref name="commandDefinition"/> and
		/// execution context, or a null value in case an error occurred.</returns>
		ICommandHandler Create(CommandDefinition commandDefinition, ICommandExecutionContext executionContext);

		/// <summary>
		/// Create an instance of <see cref="ICommandHandler"/> based upon the given <paramref name="commandDefinition"/>
		/// and the given <paramref name="executionContext"/>, while also overriding command parameters via
		/// the <paramref name="parametersOverride"/> action.
		/// This operation will return a null value in case the command handler could not have been initialized for
		/// various reasons, such as errors during type construction or sourcing the command parameters from the
		/// <paramref name="executionContext"/>.
		/// </summary>
		/// <param name="commandDefinition">Instance of <see cref="CommandDefinition"/> describing the command to
		/// construct the command handler instance for.</param>
		/// <param name="executionContext">Action execution context instance to provide availability checking and
		/// execution of the constructed <see cref="ICommandHandler"/> instance.</param>
		/// <param name="parametersOverride">Command parameters override action that is applied on an instance of
		/// type <typeparamref name="TCommandParameters"/>.</param>
		/// <typeparam name="TCommandParameters">Concrete type of command parameters that supports the
		/// <paramref name="parametersOverride"/> action.</typeparam>
		/// <returns>Instance of <see cref="ICommandHandler"/> for the given <paramref name="commandDefinition"/> and
		/// execution context, or a null value in case an error occurred.</returns>
		ICommandHandler Create<TCommandParameters>(CommandDefinition commandDefinition,
			ICommandExecutionContext executionContext, CommandParametersOverride<TCommandParameters> parametersOverride)
			where TCommandParameters : CommandParameters;
	}
}
