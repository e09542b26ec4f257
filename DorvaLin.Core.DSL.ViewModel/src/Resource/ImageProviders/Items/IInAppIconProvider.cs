using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items
{
    /// <summary>
    /// Interface for retrieving app icons which are marked as app master icons.
    /// </summary>
    public interface IInAppIconProvider
    {
	    /// <summary>
	    /// Creates an app icon which is build from multiple weak references.
	    /// </summary>
	    /// <param name="inAppDefinition">The definition holding all available weak references.</param>
	    /// <returns>The built cross image.</returns>
        ICrossImage CreateAppImage(InAppDefinition inAppDefinition);

	    /// <summary>
	    /// Creates an empty group icon to indicate the overall in-app structure.
	    /// </summary>
	    /// <returns>The empty group icon.</returns>
        ICrossImage CreateGroupImage();
    }
}
