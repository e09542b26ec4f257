/*
 * Makes documents read-only when their type is MAILMERGE. Otherwise a document is writable only
 * while its CHECKOUTUSERGUID field is null or empty.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("DOCUMENT")]
    public sealed class DocumentWritableListener : CoreDataObjectListenerBase
    {
        public override bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            // The comparison ignores case, and a null type simply fails the comparison rather than
            // throwing.
            if (string.Equals(coreDataObject[FieldNames.Document.Type].GetValue<string>(), "MAILMERGE",
                StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return string.IsNullOrEmpty(coreDataObject[(FieldName) "CHECKOUTUSERGUID"].GetValue<string>());
        }
    }
}
