using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.Framework.Command.Handler
{
	/// <summary>
	/// Encapsulates logic associated with a specific DSL command.
	/// Commands are declarative entities inside DSL documents that describe logic, such as navigation towards a
	/// particular method, debugging through means of an alert box, calling a method on the backend, or applying
	/// some transformation to a specific object type.
	/// When a client app is EO-Won runtime-enabled, any logic specific to a DSL command is abstracted behind this
	/// level of indirection, allowing for pluggable command behavior in the app without the need to change the
	/// app itself or the DSL contents describing the commands.
	/// <para>
	/// Instances of this type are constructed by an <see cref="CommandHandlerFactory"/> instance,
	/// which provide some meta data of type <see cref="CommandDefinition"/>, describing the command by its name,
	/// and some runtime data of type <see cref="CommandParameters"/> that holds information about the
	/// source object of the command. I.e. if the command was triggered by an action button sitting on a form,
	/// the source object would be the record for which this form was loaded
	/// (e.g. "Account XYZ"), and based on which the command is to perform its action. These (and all other)
	/// objects the command has read-only access to are provided through a context of type
	/// <see cref="ICommandExecutionContext"/> for each invocation.
	/// </para>
	/// <para>
	/// Although the actual command behavior is defined in the <see cref="ExecuteAsync"/> method,
	/// the start of the execution of each command, the <b>availability</b> of the command handler
	/// has to be determined first.
	/// For this, the <see cref="CanExecute"/> method can be evaluated to determine the command availability state.
	/// The <see cref="CanExecute"/> method is evaluated once when the state of the command availability changes, which
	/// typically happens if the source object of the command changes, typically because the end-user navigates
	/// from one record onto the next. Whenever a state transition in the command availability is initiated, the
	/// <see cref="CanExecuteChanged"/> event is raised.
	/// </para>
	/// <para>
	/// The users of the <see cref="ICommandHandler"/>'s clients, i.e. command lists, can bind for the
	/// <see cref="CanExecuteChanged"/> event and then update their
	/// per-command availability UI accordingly, as an example by activating or deactivating a button or menu item.
	/// As the <see cref="CanExecuteChanged"/> event may be raised from any thread context,
	/// clients of <see cref="ICommandHandler"/> instances are advised to make sure to correctly marshall events to
	/// the UI thread before updating any UI sensitive state to reflect changes in <see cref="CanExecute"/>.
	/// </para>
	/// <para>
	/// Upon a command being invoked by the user, the <see cref="ExecuteAsync"/> method is invoked.
	/// This is to perform the actual work associated with the command (e.g. in case of navigation command, to retrieve
	/// the resources and instantiate the UI related to target method, for invocation of a script command to
	/// generate and show a dialog to the user etc.)
	/// As such, the <see cref="ExecuteAsync"/> method is inherently asynchronous
	/// in nature and returns a <see cref="Task{TResult}"/> instance of type value <see cref="CommandResult"/>,
	/// which is awaited by the command invocation mechanisms in the UI or any automatic command invocation
	/// mechanism that is in place for the time being.
	/// <see cref="ExecuteAsync"/> is only evaluated when the state of the command availability is
	/// <see cref="CommandCanExecuteState.Executable"/>.
	/// </para>
	/// <para>
	/// Concrete types may also implement <see cref="ICommandHandlerWithCustomContent"/> or
	/// <see cref="ICommandHandlerWithConditionalAvailability"/> to enable them to provide
	/// custom label and icon, or use explicit availability checking.
	/// </para>
	/// </summary>
	public interface ICommandHandler
	{
		#region Properties

		/// <summary>
		/// Get the command definition for this command handler instance.
		/// </summary>
		/// <value>Instance of type <see cref="CommandDefinition"/> describing the command scope of this
		/// command handler.</value>
		CommandDefinition Definition { get; }

		/// <summary>
		/// Get a value indicating if this <see cref="ICommandHandler"/> supports repeated execution, if for instance
		/// an app calls into the command handlers state more frequently than is appropriate, e.g. through a continuously
		/// running rerendering loop on a form view model.
		/// </summary>
		bool AllowRepeatedExecution { get; }

		/// <summary>
		/// Get a value denominating the minimum number of milliseconds that need to have elapsed since the last invocation
		/// time before this command handler is allowed to be executed again after <see cref="ExecuteAsync"/>. This is used
		/// in cases when a calling app would not otherwise know after how many milliseconds it is appropriate for
		/// a command to be retried, if for instance the command was abandoned due to race conditions. The default value
		/// is zero, which means the command handler may be executed immediately after the command has returned.
		/// </summary>
		int RepeatedExecutionDelayMSecs { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Check if this command can be executed at the current time.
		/// </summary>
		/// <returns>One of the enum values <see cref="CommandCanExecuteState.NotExecutable"/> or
		/// <see cref="CommandCanExecuteState.Executable"/> if the state of the command is determinable and final,
		/// or <see cref="CommandCanExecuteState.Indeterminate"/> if the command can not reliably be declared to be either
		/// executable or not executable at the current time. This is especially useful if the state of the command is
		/// dependent upon an asynchronously launched parameter fetch operation that may or may not succeed.</returns>
		CommandCanExecuteState CanExecute();

		/// <summary>
		/// Event that is raised as a result to the underlying <see cref="CommandHandler"/> logic encountering
		/// a state transition in the available command availability, should an instance of <see cref="ICommandHandler"/> use this approach.
		/// If this approach is not used, <see cref="CanExecute"/> should more generally consult
		/// the <see cref="ICommandHandler"/> instance's state to determine command availability.
		/// </summary>
		event EventHandler CanExecuteChanged;

		/// <summary>
		/// Execute the command as specified by this <see cref="ICommandHandler"/> instance along the
		/// lines of what is encoded in the command definition and with the execution context passed
		/// during construction of this command handler instance.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token observed by this method to support task cancellation.</param>
		/// <returns>Asynchronous <see cref="Task{TResult}"/> object yielding the <see cref="CommandResult"/> of command execution.</returns>
		Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Called by the app runtime to give the command the opportunity to release any resources
		/// it may have held while being kept on standby.
		/// This call corresponds to a call to <see cref="IDisposable.Dispose"/> of a command
		/// handler instance.
		/// </summary>
		void Unload();

		#endregion
	}

	/// <summary>
	/// Extends <see cref="ICommandHandler"/> by providing an alternative implementation of
	/// availability checking in case the command handler cannot represent its availability
	/// state in a synchronous manner.
	/// </summary>
	public interface ICommandHandlerWithConditionalAvailability : ICommandHandler
	{
		/// <summary>
		/// Check if this <see cref="ICommandHandler"/> can be conditionally executed at the time of
		/// the execution of the hosting function.
		/// </summary>
		/// <returns>Task whose result denotes if this <see cref="ICommandHandler"/> is available
		/// to be executed.</returns>
		Task<bool> CheckAvailabilityAsync();
	}

	/// <summary>
	/// Extends <see cref="ICommandHandler"/> by providing the ability to operate with custom content,
	/// i.e. a custom label or icon.
	/// </summary>
	public interface ICommandHandlerWithCustomContent : ICommandHandler
	{
		/// <summary>
		/// Check if this command handler can provide a custom label by setting <see cref="CustomLabel"/>.
		/// </summary>
		bool HasCustomLabel { get; }

		/// <summary>
		/// Set a custom label to be displayed in the user interface for this <see cref="ICommandHandler"/>.
		/// Implementations can raise <see cref="CustomContentChanged"/> if this value changes.
		/// </summary>
		string CustomLabel { get; }

		/// <summary>
		/// Check if this command handler can provide a custom icon by setting <see cref="CustomIcon"/>.
		/// </summary>
		bool HasCustomIcon { get; }

		/// <summary>
		/// Set a custom icon to be displayed in the user interface for this <see cref="ICommandHandler"/>.
		/// Implementations can raise <see cref="CustomContentChanged"/> if this value changes.
		/// </summary>
		CrossIcon CustomIcon { get; }

		/// <summary>
		/// Event that is raised by a command handler if any content related to custom content
		/// changed.
		/// Clients are advised to check if the content provided by this command handler is dependent upon external
		/// factors, and if this is the case, bind for this event on an instance implementing
		/// this interface to honor changes to the custom command content (ie. <see cref="CustomLabel"/> and
		/// <see cref="CustomIcon"/>).
		/// </summary>
		event EventHandler CustomContentChanged;
	}

	/// <summary>
	/// Extends <see cref="ICommandHandlerWithCustomContent"/> by providing additional initialization logic relevant to
	/// the command handler instance.
	/// </summary>
	public interface ICommandHandlerWithCustomContentInitializer : ICommandHandlerWithCustomContent
	{
		/// <summary>
		/// Asynchronously initialize custom content required by this <see cref="ICommandHandler"/> instance, such as
		/// custom label and/or icon.
		/// </summary>
		/// <returns>Task object that is awaitable for the custom content of this
		/// <see cref="ICommandHandler"/> instance to be initialized.</returns>
		Task InitializeCustomContentAsync();
	}
}
