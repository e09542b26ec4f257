/*
 * Builds summary values for an object from given parameters, or a no-access summary from only the
 * object type.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Summaries
{
    internal interface ISummaryValuesFactory
    {
        SummaryValues Create(ICoreDataObject coreDataObject, CoreDataObjectSummaryParameters summaryParameters);
        SummaryValues CreateNoAccess(ObjectType objectType);
    }
}
