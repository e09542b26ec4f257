/*
 * Carries an immutable snapshot of the visible map area, set once through the constructor.
 */
namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The part of the map in view: its corners and center in degrees, and the zoom level.
    /// </summary>
    public class MapBounds
    {
        /// <summary>
        /// Arguments come grouped as both latitudes, then both longitudes, then zoom, then the
        /// center, not as one latitude-longitude pair per corner; since all are double, a wrong
        /// order swaps values silently.
        /// </summary>
        public MapBounds(double topLeftLatitude, double bottomRightLatitude, double topLeftLongitude, double bottomRightLongitude, int zoom, double centerLatitude, double centerLongitude)
        {
            TopLeftLatitude = topLeftLatitude;
            BottomRightLatitude = bottomRightLatitude;
            TopLeftLongitude = topLeftLongitude;
            BottomRightLongitude = bottomRightLongitude;
            Zoom = zoom;
            CenterLatitude = centerLatitude;
            CenterLongitude = centerLongitude;
        }

        public double TopLeftLatitude { get; }

        public double BottomRightLatitude { get; }

        public double TopLeftLongitude { get; }

        public double BottomRightLongitude { get; }

        public int Zoom { get; }

        public double CenterLatitude { get; }

        public double CenterLongitude { get; }
    }
}
