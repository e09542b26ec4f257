/*
 * Builds the whole set of definition loaders in one call.
 */
namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IDefinitionLoaderFactory
    {
        DefinitionLoaders CreateLoaders();
    }
}
