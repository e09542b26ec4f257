namespace VelreRa.Rest
{
    /// <summary>
    /// A call that can ask for its answer only when it changed: a set tag is sent as
    /// If-None-Match.
    /// </summary>
    public interface IETagRestCall
    {
        string IfNoneMatchEtag { get; set; }
    }
}
