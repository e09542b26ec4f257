/*
 * Opens .vcf files by reading the whole file as text, parsing it into a business card and starting
 * address creation from that card. A malformed vCard is reported to the user through an error
 * dialog instead of propagating. Other exceptions from reading or parsing still reach the caller.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation {
    /// <summary>
    /// Both casings are registered, but mixed casings such as .Vcf have no attribute here.
    /// </summary>
    [FileOpeningStrategyFor(".vcf")]
    [FileOpeningStrategyFor(".VCF")]
    public class VCardFileOpeningStrategy : IFileOpeningStrategy {
        private readonly IVCardParser _vCardParser;
        private readonly IDialogManager _dialogManager;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;

        public VCardFileOpeningStrategy(IVCardParser vCardParser, IDialogManager dialogManager, 
            IBusinessCardAddressCreationService businessCardAddressCreationService) {
            _vCardParser = vCardParser;
            _dialogManager = dialogManager;
            _businessCardAddressCreationService = businessCardAddressCreationService;
        }

        public async Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile) {
            var vcfContent = await crossPlatformFile.ReadStringAsync();

            await ProcessContentAsync(vcfContent);        
        }

        private async Task ProcessContentAsync(string vcfContent) {
            try {
                await ProcessVCardContentAsync(vcfContent);
            } catch (MalformedVCardException) {
                _dialogManager.ShowDialog(Strings.ErrorTitle,
                    Strings.VCardImportCouldNotReadFileErrorText);
            }
        }

        private async Task ProcessVCardContentAsync(string vcfContent) {
            var businessCard = await _vCardParser.ParseVCardFromStringAsync(vcfContent);

            // Address creation is started but not awaited, so ProcessFileAsync can finish before
            // it does, and the MalformedVCardException handler covers only the parsing step.
            _businessCardAddressCreationService.CreateAddressAsync(businessCard).Forget();
        }
    }
}
