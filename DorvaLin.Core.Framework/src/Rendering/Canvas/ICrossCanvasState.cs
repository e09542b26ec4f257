using System;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// A change of the canvas state (such as a translation); disposing it restores the state before.
    /// </summary>
    public interface ICrossCanvasState : IDisposable
    {
    }
}
