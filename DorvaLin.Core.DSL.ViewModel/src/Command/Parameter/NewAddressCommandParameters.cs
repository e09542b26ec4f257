/*
 * Parameters for creating a new address. Through INewAddressCommandParameters,
 * NewAddressCommandHandlerBase reads ProfileImage while saving and BusinessCardImage after the
 * form closes with a positive result.
 */
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
	public sealed class NewAddressCommandParameters : NewCommandParameters, INewAddressCommandParameters
	{
		public AddressImage ProfileImage { get; set; }

		public AddressImage BusinessCardImage { get; set; }

		public ICoreDataObject ParentCompanyDataObject { get; set; }
	}
}
