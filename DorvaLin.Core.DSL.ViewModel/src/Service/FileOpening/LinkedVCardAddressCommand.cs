/*
 * Prepares address creation from a parsed vCard as a new address linked to an existing target
 * object, then stores the card's business card image as a document linked to that new address. The
 * base class picks one of the three linked command IDs and fills in the vCard defaults. This class
 * supplies the parent object built from the link target, and a callback that runs when the edit
 * form closes.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Storage.Common;
using LinkTarget = LorleRix.DomainEntity.LinkTarget;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	public sealed class LinkedVCardAddressCommand : VCardAddressCommandBase
	{
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly LinkTarget _linkTarget;
		private readonly ICreateAddressFromVCardHelper _createAddressFromVCardHelper;

		public LinkedVCardAddressCommand(
			ICoreDataObjectFactory coreDataObjectFactory,
			VCard.VCard parsedVCard, 
			bool isCompany,
			LinkTarget linkTarget,
			ICreateAddressFromVCardHelper createAddressFromVCardHelper,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository
		)
			: base(parsedVCard, isCompany, objectTypeDefinitionRepository)
		{
			_coreDataObjectFactory = coreDataObjectFactory;
			_linkTarget = linkTarget;
			_createAddressFromVCardHelper = createAddressFromVCardHelper;
		}

		protected override string CompanyCommand => "garritor.address.new_linked_company";
		protected override string ContactCommand => "garritor.address.new_linked_contact";
		protected override string ContactPersonCommand => "dorvalin.internal.new_linked_contact_person";

		protected override CommandParameters CreateCommandParameters()
		{
			ObjectTypeDefinitionRepository.TryGetObjectType(LorleRix.DomainEntity.ObjectTypeNames.Address, out ObjectType objectType);
			return new NewLinkedAddressCommandParameters()
			{
				ParentDataObject = CreateParentDataObject(_linkTarget),
				TargetObjectType = objectType,
				OnAfterEditFormClosed = SaveBusinessCardImageAsLinkedDocument
			};
		}

		/// <summary>
		/// Builds a minimal parent holding only the target's object type and GGUID, wrapped by the
		/// factory as a core data object.
		/// </summary>
		private ICoreDataObject CreateParentDataObject(LinkTarget linkTarget)
		{
			var dataObject = new LorleRix.DomainEntity.DataObject(linkTarget.ObjectTypeName);
			dataObject.SetField((LorleRix.DomainEntity.FieldName)"GGUID", linkTarget.Guid);
			return _coreDataObjectFactory.CreateCoreDataObject(dataObject);
		}

		/// <summary>
		/// Acts only on a positive close whose result is a DataObjectModalFormResult; cancelling or
		/// any other result type creates no document. The new address ID is the saved object's
		/// GGUID, and the image is null when ParsedVCard is null because of the ?. operator, with
		/// the helper receiving that value as it is.
		/// </summary>
		private async Task SaveBusinessCardImageAsLinkedDocument(ModalFormResult result)
		{
			if (result.Type != ModalFormResultType.Positive || result as DataObjectModalFormResult == null)
			{
				return;
			}

			var savedResult = result as DataObjectModalFormResult;
			AddressImage businessCardImage = ParsedVCard?.BusinessCardImage;
			var newAddressId = savedResult.DataObject.GGUID;
			await _createAddressFromVCardHelper.CreateLinkedBusinessCardDocument(newAddressId, businessCardImage);
		}
	}
}
