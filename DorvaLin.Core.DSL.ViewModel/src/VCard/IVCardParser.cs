namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    /// <summary>
    /// Parses the vCard into a VCard model class.
    /// </summary>
    public interface IVCardParser
    {
        /// <summary>
        /// Parses the vCard string representation into a VCard model.
        /// </summary>
        VCard ParseVCardFromString(string vCardStringRepresentation);
    }
}
