/*
 * Declares icon-to-descriptor resolution given two flags: download support and a preference for
 * remote icons.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public interface ICraftyIconResolver
    {
        CraftyIconDescriptor GetIconDescriptor(
            CrossCraftyIcon icon,
            bool iconDownloadingSupported,
            bool preferRemoteIcons);
    }
}
