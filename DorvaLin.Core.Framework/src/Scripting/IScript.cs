namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// A parsed script, ready to be evaluated by the script context that parsed it.
    /// </summary>
    public interface IScript
    {
    }
}
