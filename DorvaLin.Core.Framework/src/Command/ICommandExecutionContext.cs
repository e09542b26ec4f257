using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Command
{
	/// <summary>
	/// Provides execution context for <see cref="ICommandHandler.ExecuteAsync"/> calls.
	/// </summary>
	public interface ICommandExecutionContext
	{
		/// <summary>
		/// Get the source <see cref="IFormViewModel"/> instance if the command execution originated in context
		/// of the command invocation for a <see cref="FormViewModel"/> and its method.
		/// Will be null in all other cases.
		/// </summary>
		IFormViewModel SourceForm { get; }

		/// <summary>
		/// Get the source <see cref="WidgetViewModel"/> instance if the command execution originated in context
		/// of the command invocation for the <see cref="WidgetViewModel.Commands"/> engine.
		/// Will be null in all other cases.
		/// </summary>
		WidgetViewModel SourceWidget { get; }

		/// <summary>
		/// Try to get an object of type <typeparamref name="TSourceObject"/> from the <see cref="ICommandExecutionContext"/>.
		/// </summary>
		/// <param name="sourceObject">Out value representing the <typeparamref name="TSourceObject"/> instance
		/// retrieved from the <see cref="ICommandExecutionContext"/>.</param>
		/// <typeparam name="TSourceObject">The object type to lookup
		/// in the <see cref="ICommandExecutionContext"/>.</typeparam>
		/// <returns>True if an instance of the <typeparamref name="TSourceObject"/> type could be found in
		/// the <see cref="ICommandExecutionContext"/>, false otherwise.</returns>
		bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject)
			where TSourceObject : class;
	}
}
