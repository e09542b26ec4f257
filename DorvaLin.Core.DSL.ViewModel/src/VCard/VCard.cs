/*
 * Holds one parsed contact: values keyed by FieldName, plus two optional AddressImage values for
 * profile and business-card pictures.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	public class VCard
	{
		public Dictionary<FieldName, object> Fields { get; set; } = new Dictionary<FieldName, object>();
		public AddressImage ProfileImage { get; set; }
		public AddressImage BusinessCardImage { get; set; }
	}
}
