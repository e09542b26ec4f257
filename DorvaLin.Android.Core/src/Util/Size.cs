/*
 * Mutable integer width and height pair, used here for pixel sizes by the graphics conversions.
 */
namespace DorvaLin.Android.Core.Util
{
    public class Size
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public Size(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }
    }
}
