/*
 * For the Gw backend, computes the DESCRIPTION of GWPHONECALL as a formatted interval from
 * START_DT and END_DT. Both are declared as dependencies so GetValue can read them. The date
 * formatter is passed in through the constructor.
 */
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class PhoneCallDescriptionFieldHandlerGw : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName => "GWPHONECALL";
        public override FieldName FieldName => "DESCRIPTION";

        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields((FieldName)"START_DT", "END_DT");

        public PhoneCallDescriptionFieldHandlerGw(IDateFormatter dateFormatter)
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
            // Both ends are read as nullable DateTime, so a missing start or end reaches
            // FormatInterval as null rather than failing here.
            var from = dependentFields.GetValue<System.DateTime?>((FieldName)"START_DT");
            var thru = dependentFields.GetValue<System.DateTime?>((FieldName)"END_DT");

            return _dateFormatter.FormatInterval(from, thru, false, true);
        }
    }
}
