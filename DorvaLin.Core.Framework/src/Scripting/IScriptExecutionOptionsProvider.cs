/*
 * Supplies execution options. Context items receive it when they create script objects.
 */
namespace DorvaLin.Core.Framework.Scripting
{
    public interface IScriptExecutionOptionsProvider
    {

        IScriptExecutionOptions Options { get; }

    }
}
