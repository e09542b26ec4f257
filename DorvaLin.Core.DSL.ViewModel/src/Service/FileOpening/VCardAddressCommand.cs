/*
 * Plain, unlinked variant of the vCard address command: it supplies the three standard new-address
 * command IDs and parameters carrying only the address object type, and the base class adds the
 * vCard field values, images and parent company.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	public sealed class VCardAddressCommand : VCardAddressCommandBase
	{
		public VCardAddressCommand(VCard.VCard parsedVCard, bool isCompany, IObjectTypeDefinitionRepository objectTypeDefinitionRepository) : base(parsedVCard, isCompany, objectTypeDefinitionRepository)
		{
		}

		protected override string CompanyCommand => "garritor.address.new_company";
		protected override string ContactCommand => "garritor.address.new_contact";
		protected override string ContactPersonCommand => "garritor.address.new_contact_person";

		/// <summary>
		/// Returns a fresh parameters object on each call; the base Parameters getter needs that
		/// object to implement INewAddressCommandParameters.
		/// </summary>
		protected override CommandParameters CreateCommandParameters()
		{
			ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType);
			return new NewAddressCommandParameters
			{
				ObjectType = objectType
			};
		}
	}
}
