/*
 * Lists the three outcomes a command result can have; Unknown comes first, so a default
 * CommandResultState is Unknown.
 */
namespace DorvaLin.Core.Framework.Command.Result
{
    public enum CommandResultState
    {
        Unknown,
        Success,
        Failure
    }
}
