/*
 * Linked variant of the new-address parameters. It implements the same interface, so
 * NewAddressCommandHandlerBase handles both images the same way, and it adds initial field values
 * and an OpenAfterSaving flag.
 */
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
	public sealed class NewLinkedAddressCommandParameters : NewLinkedCommandParameters, INewAddressCommandParameters
	{
		public AddressImage ProfileImage { get; set; }

		public AddressImage BusinessCardImage { get; set; }

		public ICoreDataObject ParentCompanyDataObject { get; set; }

		/// <summary>
		/// Initial values keyed by field name; the property is null until assigned.
		/// </summary>
		public System.Collections.Generic.Dictionary<LorleRix.DomainEntity.FieldName, object> InitialFieldValues { get; set; }

		public bool OpenAfterSaving { get; set; }
	}
}
