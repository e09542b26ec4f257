namespace DorvaLin.Core.Base.Setting.Value
{
    /// <summary>
    /// Determines the resolutions of pictures, which should be used in app.
    /// </summary>
    public enum ImageQualityType
    {
        /// <summary>
        /// Original is 0, so an unset value means full quality.
        /// </summary>
        Original = 0,
        Medium = 1,
        Small = 2,
    }
}
