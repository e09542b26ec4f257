namespace DorvaLin.Core.Base.Interface
{
    /// <summary>
    /// Points are device-independent units, so the results depend on the screen density.
    /// </summary>
    public interface IDeviceDependentSizeCalculator
    {
        /// <summary>
        /// Converts the points to real device drawing pixels.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns></returns>
        double ConvertPointsToDrawingPixels(double points);

        /// <summary>
        /// Converts the points to device specific pixel density.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns></returns>
        int ConvertPointsToPixels(double points);
    }
}
