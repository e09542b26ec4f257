/*
 * Lists the ways a command can be shown: caption or icon layout, button roles, and levels of
 * emphasis or danger.
 */
namespace DorvaLin.Core.DSL.Model.Command
{
    public enum CommandStyle
    {
        Caption,
        Icon,
        IconAndCaption,
        Default,
        Link,
        InGroup,
        MainButton,
        ActionButton,
        CancelButton,
        Primary,
        NonPrimary,
        Neutral,
        Danger,
        Destructive,
        Important,
        PreferredAction
    }
}
