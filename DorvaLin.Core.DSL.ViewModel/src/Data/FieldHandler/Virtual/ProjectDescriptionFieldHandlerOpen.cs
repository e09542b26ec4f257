/*
 * Computes a project's default description on the Open backend by joining its formatted date
 * interval and the display text of its custom status. GetValue reads the start date, end date and
 * status declared in Dependencies. The injected IDateFormatter turns the two dates into one
 * interval string. The first status value supplies the status text. Parts that are null or empty
 * are dropped before the remaining ones are joined with ", ".
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    // The virtual field handler automatically creates the value for the default description field of a project from its date interval and status.
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public sealed class ProjectDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public ProjectDescriptionFieldHandlerOpen(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Project;

        public override FieldName FieldName => FieldNames.DefaultDescription;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Project.StartDt, FieldNames.Project.EndDt, FieldNames.Project.CustomStatus);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            DateTime? startDate = dependentFields.GetValue<DateTime?>(FieldNames.Project.StartDt);
            DateTime? endDate = dependentFields.GetValue<DateTime?>(FieldNames.Project.EndDt);
            // Either date may be null and is passed on unchanged. What the formatter returns for
            // missing dates decides whether an interval part appears at all.
            string interval = _dateFormatter.FormatInterval(startDate, endDate, true, false);

            var status = dependentFields.GetValue<ISuggestedValue>(FieldNames.Project.CustomStatus);
            // The null-conditional chain gives null when the status, its Values or a first entry
            // is missing. Only the first of several values is used.
            string statusValue = status?.Values?.FirstOrDefault()?.GetDisplayValue<string>();

            // Dropping empty parts avoids a stray separator. Interval "I" and status "S" give "I,
            // S", an interval with no status gives just "I", and two empty parts give an empty
            // string.
            return string.Join(", ", new[] { interval, statusValue }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
