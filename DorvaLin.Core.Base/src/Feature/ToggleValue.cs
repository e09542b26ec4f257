namespace DorvaLin.Core.Base.Feature
{
    /// <summary>
    /// The switch a feature description ends with: On leaves the decision to its rules, Off makes
    /// it unavailable, Debug makes it available only in debug builds.
    /// </summary>
    public enum ToggleValue
    {
        On,
        Off,
        Debug,
    }
}
