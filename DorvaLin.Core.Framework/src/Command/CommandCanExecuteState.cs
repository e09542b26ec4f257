namespace DorvaLin.Core.Framework.Command
{
	/// <summary>
	/// Availability state of a command handler as returned by <see cref="Handler.ICommandHandler.CanExecute"/>.
	/// </summary>
	public enum CommandCanExecuteState
	{
		/// <summary>
		/// Explicit values; keep them stable if they are persisted or compared numerically.
		/// </summary>
		NotExecutable = 0,
		Executable = 1,
		Indeterminate = 2
	}
}
