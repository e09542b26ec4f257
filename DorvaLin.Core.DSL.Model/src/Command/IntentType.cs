/*
 * Lists the two intent types, Default and Overlay, parsed by IntentTypeConverter.
 */
namespace DorvaLin.Core.DSL.Model.Command
{
    public enum IntentType
    {
        Default,
        Overlay
    }
}
