namespace DorvaLin.Core.Base.Feature
{
    /// <summary>
    /// Describes a specific instrumentation of a particular functional responsibility.
    /// Features can be implemented for specific use cases or behaviours to encapsulate feature
    /// availability and location. They can also be used to introduce flexibility to a system
    /// by allowing for the variance of design and implementation in certain domains.
    /// This interface should not be extended, as interacting with the information of a feature 
    /// should be done via polymorphic calls to the particular implementation of the feature.
    /// </summary>
    public interface IFeature
    {
        /// <summary>
        /// True, if the feature in the current context is available, otherwise false.
        /// </summary>
        bool IsAvailable { get; }
    }
}
