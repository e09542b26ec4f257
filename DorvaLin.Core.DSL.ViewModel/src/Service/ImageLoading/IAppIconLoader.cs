using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public interface IAppIconLoader
    {
        /// <summary>
        /// Creates a <see cref="ICrossImage" /> from the <see cref="InAppDefinition.MasterGuid"/> of the given <see cref="InAppDefinition"/>
        /// </summary>
        ICrossImage CreateAppImage(InAppDefinition inAppDefinition);

        /// <summary>
        /// Creates a <see cref="ICrossImage" /> for the group
        /// </summary>
        ICrossImage CreateGroupImage();
    }
}
