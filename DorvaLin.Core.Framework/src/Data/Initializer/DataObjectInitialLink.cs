using DorvaLin.Core.Framework.Data.Linking;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// Internal implementation of an initial link data for an data object which is being initialized.
    /// </summary>
    internal class DataObjectInitialLink : IDataObjectInitialLink
    {
        /// <inheritdoc />
        public ICoreDataObject SourceCoreDataObject { get; }

        /// <inheritdoc />
        public ICoreLinkDefinition LinkDefinitionFromSource { get; }

        /// <summary>
        /// Constructor to be instatiated with all passed initial properties.
        /// </summary>
        /// <param name="sourceCoreDataObject"></param>
        /// <param name="linkDefinitionFromSource"></param>
        public DataObjectInitialLink(ICoreDataObject sourceCoreDataObject, ICoreLinkDefinition linkDefinitionFromSource)
        {
            // Both values are stored as given, without null checks. Any validation is left to
            // whoever builds the link.
            SourceCoreDataObject = sourceCoreDataObject;
            LinkDefinitionFromSource = linkDefinitionFromSource;
        }
    }
}
