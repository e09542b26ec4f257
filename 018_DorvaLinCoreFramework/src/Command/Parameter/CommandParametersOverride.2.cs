namespace DorvaLin.Core.Framework.Command.Parameter
{
    /// <summary>
    /// Handler receives the parameters object to adjust in place. Contravariant, so a handler for a
    /// base parameter type also fits.
    /// </summary>
    public delegate void CommandParametersOverride<in TCommandParameters>(TCommandParameters parameters) where TCommandParameters : CommandParameters;
}
