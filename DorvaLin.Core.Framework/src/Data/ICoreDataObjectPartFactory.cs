/*
 * Internal factory for the parts a data object is built from: fields, the change coordinator, the
 * validator, the handler collection and summaries. CreateField takes the change coordinator and
 * validator as arguments, so those must exist before fields are created. Each field is returned as
 * an IInitializingCoreField, which exposes its Initialize step.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Handler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.Framework.Data
{
    internal interface ICoreDataObjectPartFactory
    {
        IInitializingCoreField CreateField(
            ICoreDataObject coreDataObject, FieldName fieldName, IFieldDefinition fieldDefinition, IFieldHandler fieldHandler,
            ISuggestionProvider suggestionProvider, ICoreDataChangeCoordinator coreDataChangeCoordinator,
            ICoreDataValidator coreDataValidator);

        ICoreDataChangeCoordinator CreateChangeCoordinator();

        ICoreDataValidator CreateValidator(ICoreDataObject coreDataObject, ScriptContextProvider scriptContextProvider);

        ICoreDataHandlerCollection CreateHandlers(ICoreDataObject coreDataObject);

        SummaryValues CreateSummary(ICoreDataObject coreDataObject, CoreDataObjectSummaryParameters summaryParameters);
    }
}
