namespace DorvaLin.Core.Framework.Command.Parameter
{
    // The repeat of the CommandParametersOverride delegate stood here; the one copy is in
    // CommandParametersOverride.cs.
}
