/*
 * Computes the caption of address objects for the Gw backend. Company addresses show the company
 * name from AddressUtil, and every other address type shows FULLNAME. The field is labelled with
 * the caption title string.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
   [VirtualFieldHandler(Backend = XrmBackend.Gw)]
   public class AddressCaptionFieldHandlerGw : ComputedFieldHandler<string>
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
					// Any address type other than Company falls through to FULLNAME, including
					// unrecognised types.
					return dependentFields.GetValue<string>((FieldName)"FULLNAME");
			}
		}

		public override ObjectTypeName ObjectTypeName { get; } = (ObjectTypeName)"ADDRESS";
		public override FieldName FieldName { get; } = (FieldName)"CAPTION";
		/// <summary>
		/// The fields listed here are the declared inputs. When GetValue or AddressUtil changes
		/// which fields it reads, this list should change with it.
		/// </summary>
		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields((FieldName)"GWISCOMPANY",
			(FieldName)"GWISCONTACT", (FieldName)"FULLNAME", (FieldName)"COMPNAME", (FieldName)"COMPNAME2");

		#endregion
	}
}
