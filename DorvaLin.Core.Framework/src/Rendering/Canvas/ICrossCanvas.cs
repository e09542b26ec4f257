namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// A canvas that draws and measures.
    /// </summary>
    public interface ICrossCanvas : ICrossDrawingCanvas, ICrossMeasuringCanvas
    {
    }
}
