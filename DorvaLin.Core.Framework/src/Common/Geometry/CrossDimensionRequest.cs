/*
 * Immutable request made only through Unspecified, Exact and Ratio, which set the mode and store
 * the number unchanged; Value means units for Exact and a fraction of the container for Ratio.
 */
namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// A dimension a widget asks for: exact units, a ratio of its container, or nothing.
    /// </summary>
    public readonly struct CrossDimensionRequest
    {
        /// <summary>
        /// Value is 0 here and carries no meaning.
        /// </summary>
        public static CrossDimensionRequest Unspecified { get; } = new CrossDimensionRequest(CrossDimensionRequestMode.Unspecified, 0);

        private CrossDimensionRequest(CrossDimensionRequestMode mode, double value)
        {
            Mode = mode;
            Value = value;
        }

        public CrossDimensionRequestMode Mode { get; }

        public double Value { get; }

        public static CrossDimensionRequest Exact(double value)
        {
            return new CrossDimensionRequest(CrossDimensionRequestMode.Exact, value);
        }

        /// <summary>
        /// No range check: Ratio(0.5) stores 0.5, and scaling is left to whoever reads it.
        /// </summary>
        public static CrossDimensionRequest Ratio(double ratio)
        {
            return new CrossDimensionRequest(CrossDimensionRequestMode.Ratio, ratio);
        }
    }
}
