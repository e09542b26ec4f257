namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// A position on earth in degrees, with its accuracy in meters.
    /// </summary>
    public class GeoLocation
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Accuracy { get; set; }
    }
}
