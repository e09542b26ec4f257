using DorvaLin.Core.Storage.Files.Resources.CraftyIcons;

namespace DorvaLin.Core.Storage.Files.Resources
{
    public interface IResourceFileStorage
    {
        /// <summary>
        /// Crafty icon resources are currently the only kind exposed.
        /// </summary>
        ICraftyIconResourceFileStorage CraftyIcons { get; }
    }
}
