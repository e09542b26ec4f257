/*
 * Supplies the description of EMAILSTORE objects on the Open backend by joining the subject and
 * the XFROM field. Both are declared as dependencies, which is where GetValue reads them from. The
 * column title is the general description title.
 */
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler( Backend = XrmBackend.Open )]
	public class EmailDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => "EMAILSTORE";

		public override FieldName FieldName => "DESCRIPTION";

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields( "SUBJECT", "XFROM" );

		private const string DELIMITER = " - ";

		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			var subject = dependentFields.GetValue<string>( "SUBJECT" );
			var xfrom = dependentFields.GetValue<string>( "XFROM" );
			// Subject comes first and XFROM second, with " - " between them. How empty parts are
			// joined is left to ConcatWithDelimiter.
			return string.Empty
				.ConcatWithDelimiter( subject, DELIMITER )
				.ConcatWithDelimiter( xfrom, DELIMITER );
		}
	}
}
