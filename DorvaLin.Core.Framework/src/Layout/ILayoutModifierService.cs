namespace DorvaLin.Core.Framework.Layout
{
    /// <summary>
    /// All registered layout modifiers taken together as one.
    /// </summary>
    public interface ILayoutModifierService : ILayoutModifier
    {
    }
}
