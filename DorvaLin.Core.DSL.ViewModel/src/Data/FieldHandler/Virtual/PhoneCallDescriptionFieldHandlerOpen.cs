/*
 * For the Open backend, computes the DESCRIPTION of GWPHONECALL from the start time alone, unlike
 * the Gw variant, which formats a start–end interval. Only START_DT is listed as a dependency
 * because END_DT is never read.
 */
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class PhoneCallDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName => "GWPHONECALL";
        public override FieldName FieldName => "DESCRIPTION";

        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields((FieldName)"START_DT");

        public PhoneCallDescriptionFieldHandlerOpen(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
            ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var from = dependentFields.GetValue<System.DateTime?>((FieldName)"START_DT");
            // A null START_DT is passed on as null. The text is a complete date and time in the
            // short length, so the same caption shows a single point in time here.
            return _dateFormatter.FormatDateTime(from, DateTimeFormatOption.Complete, DateTimeFormatLength.Short, true);
        }
    }
}
