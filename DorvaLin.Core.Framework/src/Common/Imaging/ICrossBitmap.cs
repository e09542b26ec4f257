namespace DorvaLin.Core.Framework.Common.Imaging
{
    /// <summary>
    /// A decoded platform bitmap handed out by the image loaders.
    /// </summary>
    public interface ICrossBitmap
    {
    }
}
