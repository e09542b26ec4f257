using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Virtual field handler forcing the PRIORITY field on the TODO element to use a pick list.
    /// </summary>
    [VirtualFieldHandler]
    public class TodoPriorityFieldHandler : DatabaseExtendingFieldHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TodoPriorityFieldHandler() : base((ObjectTypeName)"TODO", (FieldName)"PRIORITY")
        {
        }

        /// <inheritdoc />
        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // These three codes are always set here, replacing any possible values already on the
            // definition.
            fieldDefinition.PossibleValues = new PossibleValues(new[]
            {
                new PossibleValue("A"),
                new PossibleValue("B"),
                new PossibleValue("C")
            });

            // Single cardinality lets a to-do carry exactly one priority code at a time.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }
    }
}
