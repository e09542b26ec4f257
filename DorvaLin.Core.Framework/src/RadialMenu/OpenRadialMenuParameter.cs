using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.RadialMenu
{
    /// <summary>
    /// Carries the screen position at which a radial menu is opened.
    /// </summary>
    public class OpenRadialMenuParameter
    {
        /// <summary>
        /// The position where the radial menu should be opened.
        /// </summary>
        public CrossPoint Position { get; }

        /// <summary>
        /// Create an instance of this class.
        /// </summary>
        /// <param name="position">The position where the radial menu should be opened.</param>
        public OpenRadialMenuParameter(CrossPoint position)
        {
            Position = position;
        }
    }
}
