using DorvaLin.Core.Storage.Files.Resources.CraftyIcons;

namespace DorvaLin.Core.Storage.Files.Resources
{
    public partial interface IResourceFileStorage
    {
    }
}
