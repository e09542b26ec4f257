/*
 * Computes an icon URL for an object of any type from its own object type name alone, without
 * reading any other field.
 */
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	/// <summary>
	/// Fallback icon for any object type, with no category and no dependencies.
	/// </summary>
	[VirtualFieldHandler]
	public class DefaultIconFieldHandler : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => new ObjectTypeName(FieldHandlerConstants.AllObjectTypeNames);

		public override FieldName FieldName => new FieldName("ICON");

		public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			// Passing a null subtype gives the plain per-type icon, whereas
			// DocumentIconFieldHandler passes the document type here.
			return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, subType: null);
		}
	}
}
