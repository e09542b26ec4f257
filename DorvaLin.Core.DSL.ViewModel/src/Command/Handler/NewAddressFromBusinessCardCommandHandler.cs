/*
 * Handles the command that creates a new address from a scanned business card. The base class
 * opens the card scanner and calls ProcessScannedBusinessCard with the result. This override hands
 * the vCard and the scanner's link target to the helper's CreateContact.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("smartdesign.address.new_from_businesscard")]
	public class NewAddressFromBusinessCardCommandHandler : NewFromBusinessCardCommandHandlerBase
	{
		public NewAddressFromBusinessCardCommandHandler(
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IWindowManager windowManager,
            IFeatureSet featureSet,
            ICardScannerOpeningService cardScannerOpeningService,
			ICreateAddressFromVCardHelper createAddressFromVCardHelper) 
			: base(objectTypeDefinitionRepository, featureSet, windowManager, cardScannerOpeningService, createAddressFromVCardHelper)
		{
		}

		protected override void ProcessScannedBusinessCard(VCard.VCard vCard, CardScannerOpeningParameters parameters)
		{
			// CreateAddressFromVCardHelper here is the base class member, not a field of this
			// class; the result of CreateContact is not used.
			CreateAddressFromVCardHelper.CreateContact(vCard,parameters.LinkTarget);
		}
	}
}
