namespace DorvaLin.Android.Core.Rendering.View
{
    /// <summary>
    /// Marks a renderable view that a list recycles: RenderableView keeps its renderer and children when it is
    /// detached (only Dispose unloads it).
    /// </summary>
    public interface IReusableRenderableView
    {
    }
}
