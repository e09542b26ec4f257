/*
 * Initial link: the source data object and the link definition leading from it.
 */
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Initializer {
    public interface IDataObjectInitialLink {
        ICoreDataObject SourceCoreDataObject { get; }
        ICoreLinkDefinition LinkDefinitionFromSource { get; }
    }
}
