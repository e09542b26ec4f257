/*
 * Specializes the base login picture provider only by naming login_product_logo as the default
 * hero resource; the constructor passes its three dependencies to the base unchanged.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.CrossApplication.PIA
{
    internal class PIALoginPictureProvider : BaseLoginPictureProvider
    {
        protected override string DefaultHeroResourceName { get; } = "login_product_logo";

        public PIALoginPictureProvider(IDefinitionRepository inAppDefinitionRepository, IStorageItemRepository storageItemRepository,
            IBackend backend) : base(inAppDefinitionRepository, storageItemRepository, backend)
        {
        }
    }
}
