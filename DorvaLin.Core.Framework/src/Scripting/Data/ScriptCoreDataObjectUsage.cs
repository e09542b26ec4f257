/*
 * The purpose a core data object serves when a script context is requested for it.
 */
namespace DorvaLin.Core.Framework.Scripting.Data
{
    public enum ScriptCoreDataObjectUsage
    {

        Standalone,
        Summary,
        Validation

    }
}
