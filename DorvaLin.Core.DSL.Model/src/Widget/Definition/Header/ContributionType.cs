/*
 * Three contribution settings, numbered 0 to 2, so All is the default.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    public enum ContributionType
    {
        All,
        Self,
        None
    }
}
