/*
 * Adds a string attribute to the public link definition contract.
 */
namespace DorvaLin.Core.Framework.Data.Linking
{
    public interface ICoreAttributedLinkDefinition : ICoreLinkDefinition
    {
        string Attribute { get; }
    }
}
