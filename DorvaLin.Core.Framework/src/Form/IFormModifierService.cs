namespace DorvaLin.Core.Framework.Form
{
    /// <summary>
    /// All registered form modifiers taken together as one.
    /// </summary>
    public interface IFormModifierService : IFormModifier
    {
    }
}
