using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Field handler which determines the icon for time entries by use of the DURATIONONLY field.
    /// </summary>
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class TimeRecordingIconFieldHandlerOpen : ComputedFieldHandler<string>
    {
        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;

        /// <inheritdoc />
        public override FieldName FieldName => FieldNames.DefaultIcon;
        
        /// <inheritdoc />
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Comparing the nullable with true treats both null and false as a regular entry, so
            // only an explicit true selects the "durationonly" icon variant.
            return dependentFields.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly) == true
                ? CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, "durationonly")
                : CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName);
        }

        /// <inheritdoc />
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.TimeRecord.DurationOnly);
    }
}
