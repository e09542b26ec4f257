/*
 * Exposes the integer PRJSTATUS field of projects on the Open backend as a suggestions field whose
 * values are the strings "0", "1" and "2". GetValue reads the delegated int? and converts it to
 * text. SetValue parses the chosen text back into an int and writes it to the delegated field. A
 * missing stored value reads as "1", and text that does not parse is written as 1. The three
 * choices and their optional Unicode symbols are built the same way as on the Gw backend.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class ProjectStatusFieldHandlerOpen : DelegatingFieldHandler<string, int?>
    {
        private readonly IFeatureSet _featureSet;

        public ProjectStatusFieldHandlerOpen(IFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Project;

        /// <summary>
        /// Suggestions together with the possible values set in ExtendFieldDefinition lets the user
        /// pick one of the three status codes.
        /// </summary>
        public override FieldType FieldType => FieldType.Suggestions;

        public override CustomFieldType CustomFieldType => CustomFieldType.None;

        public override FieldName DelegatedFieldName => (FieldName)"PRJSTATUS";

        /// <summary>
        /// Empty because the value comes straight from the delegated field on the data object, not
        /// from other fields.
        /// </summary>
        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToN;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            int? value = GetDelegatedFieldValue(dataObject);

            // A stored 2 reads as "2". A null stored value reads as "1", the code given the yellow
            // label below.
            return value?.ToString() ?? "1";
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // "2" is stored as 2, while null, "" or "abc" fall back to 1. Any other integer text,
            // such as "7", parses and is stored unchanged.
            if (!int.TryParse(value, out int intValue))
            {
                intValue = 1;
            }

            SetDelegatedFieldValue(dataObject, intValue);
        }

        /// <summary>
        /// The codes must match the integers kept in PRJSTATUS, because GetValue and SetValue
        /// convert between them only with ToString and int.TryParse.
        /// </summary>
        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            if (_featureSet.FieldEmojis.IsAvailable)
            {
                yield return new PossibleValue("0", char.ConvertFromUtf32(0x1F7E2) + " " + Strings.ProjectStatusGreenDisplayValue);
                yield return new PossibleValue("1", char.ConvertFromUtf32(0x1F7E1) + " " + Strings.ProjectStatusYellowDisplayValue);
                yield return new PossibleValue("2", char.ConvertFromUtf32(0x1F534) + " " + Strings.ProjectStatusRedDisplayValue);
            }
            else
            {
                yield return new PossibleValue("0", Strings.ProjectStatusGreenDisplayValue);
                yield return new PossibleValue("1", Strings.ProjectStatusYellowDisplayValue);
                yield return new PossibleValue("2", Strings.ProjectStatusRedDisplayValue);
            }
        }
    }
}
