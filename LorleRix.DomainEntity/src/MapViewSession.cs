namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A map session opened on the server: its id, used to close it and to list its tiles, and the
    /// relative url of the map page.
    /// </summary>
    public class MapViewSession
    {
        public string SessionId { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// What a map session shows; posted as the JSON body that opens the session.
    /// </summary>
    public class MapViewSessionParameters
    {
        public ObjectTypeName TableName { get; set; }

        public string ViewGuid { get; set; }

        public bool ControlPanelVisible { get; set; }

        public GeoDataSearchCenter GeoDataSearchCenter { get; set; }

        public bool AutohideSearchCenter { get; set; }

        public string SqlWhereString { get; set; }

        public string TeamFilter { get; set; }
    }

    /// <summary>
    /// The point a map session is centred on.
    /// </summary>
    public class GeoDataSearchCenter
    {
        public double Latitude { get; }

        public double Longitude { get; }

        public GeoDataSearchCenter(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
