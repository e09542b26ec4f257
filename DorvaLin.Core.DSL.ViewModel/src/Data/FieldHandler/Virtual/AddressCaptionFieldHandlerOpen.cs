/*
 * Computes the caption of address objects for the Open backend. Company addresses show the company
 * name from AddressUtil, and all others show FULLNAME. The field is labelled with the caption
 * title string.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
   [VirtualFieldHandler(Backend = XrmBackend.Open)]
   public class AddressCaptionFieldHandlerOpen : ComputedFieldHandler<string>
   {
		#region Overrides of FieldHandlerBase

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
		{
			fieldDefinition.DisplayName = Strings.FieldTitleCaption;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			switch (AddressUtil.GetAddressType(dependentFields))
			{
				case AddressUtil.AddressType.Company:
					return AddressUtil.GetCompanyName(dependentFields);
				default:
					return dependentFields.GetValue<string>((FieldName)"FULLNAME");
			}
		}

		public override ObjectTypeName ObjectTypeName { get; } = (ObjectTypeName)"ADDRESS";
		public override FieldName FieldName { get; } = (FieldName)"CAPTION";
		/// <summary>
		/// The Open backend declares a single organisation flag and one company-name field. The Gw
		/// variant declares two flags and two name fields.
		/// </summary>
		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields((FieldName)"ISORGANISATION", (FieldName)"FULLNAME", (FieldName)"COMPNAME");

		#endregion
	}
}
