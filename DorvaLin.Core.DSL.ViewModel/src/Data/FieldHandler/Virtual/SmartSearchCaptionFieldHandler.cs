/*
 * Supplies the default caption field of a summary object by reading the smart search caption field
 * as a string, passing null as the third argument. ExtendFieldDefinition only sets the field's
 * display name to the localized caption title.
 */
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public class SmartSearchCaptionFieldHandler : SummaryObjectFieldHandler
    {
        public override FieldName FieldName => FieldNames.DefaultCaption;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleCaption;
        }

        protected override string GetValue([NotNull] IDataObject dataObject)
        {
            return GetStringFieldValue(dataObject, FieldNames.SmartSearch.Caption, null);
        }
    }
}
