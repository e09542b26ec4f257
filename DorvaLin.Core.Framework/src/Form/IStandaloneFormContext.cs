namespace DorvaLin.Core.Framework.Form
{
    /// <summary>
    /// Marks the state object that a standalone form shares with the code that opened it.
    /// </summary>
    public interface IStandaloneFormContext
    {
    }
}
