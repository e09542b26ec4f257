/*
 * Warning and Information are aliases that share the values of Warn and Info.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    public enum MessageBlockLevel
    {
        Warn,
        Info,
        Error,
        Warning = Warn,
        Information = Info
    }
}
