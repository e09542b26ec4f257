/*
 * Describes the outcome of a command execution as a state, with one shared instance per built-in
 * outcome.
 */
namespace DorvaLin.Core.Framework.Command.Result
{
	public class CommandResult
	{
		public CommandResultState State { get; }

		internal static CommandResult Unknown { get; } = new CommandResult(CommandResultState.Unknown);

		public static CommandResult Success { get; } = new CommandResult(CommandResultState.Success);

		public static CommandResult Failure { get; } = new CommandResult(CommandResultState.Failure);

		/// <summary>
		/// Protected, so further instances only come from derived result types.
		/// </summary>
		protected CommandResult(CommandResultState state)
		{
			State = state;
		}
	}
}
