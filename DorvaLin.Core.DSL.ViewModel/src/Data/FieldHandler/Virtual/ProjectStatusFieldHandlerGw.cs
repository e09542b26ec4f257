/*
 * Adds a fixed list of three selectable status values to the existing GWSTOTALSTATE database field
 * of projects on the Gw backend. The constructor hands the object type and field name to
 * DatabaseExtendingFieldHandler. ExtendFieldDefinition replaces the field's possible values with
 * those from CreatePossibleValues and allows zero to N selections. The stored codes "A", "B" and
 * "C" carry localized labels, with a Unicode symbol in front when the FieldEmojis feature is
 * available.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ProjectStatusFieldHandlerGw : DatabaseExtendingFieldHandler
    {
        /// <summary>
        /// Checked when ExtendFieldDefinition builds the possible values, not when the handler is
        /// constructed.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        public ProjectStatusFieldHandlerGw(IFeatureSet featureSet) :
            base(ObjectTypeNames.Project, (FieldName)"GWSTOTALSTATE")
        {
            _featureSet = featureSet;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToN;
        }

        /// <summary>
        /// Both branches yield the same codes in the same order and differ only in their labels.
        /// Switching the feature therefore changes what users see but not which codes are stored.
        /// </summary>
        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            if (_featureSet.FieldEmojis.IsAvailable)
            {
                // The symbol is built from a Unicode code point and separated from the localized
                // label by one space.
                yield return new PossibleValue("A", char.ConvertFromUtf32(0x1F7E2) + " " + Strings.ProjectStatusGreenDisplayValue);
                yield return new PossibleValue("B", char.ConvertFromUtf32(0x1F7E1) + " " + Strings.ProjectStatusYellowDisplayValue);
                yield return new PossibleValue("C", char.ConvertFromUtf32(0x1F534) + " " + Strings.ProjectStatusRedDisplayValue);
            }
            else
            {
                yield return new PossibleValue("A", Strings.ProjectStatusGreenDisplayValue);
                yield return new PossibleValue("B", Strings.ProjectStatusYellowDisplayValue);
                yield return new PossibleValue("C", Strings.ProjectStatusRedDisplayValue);
            }
        }
    }
}
