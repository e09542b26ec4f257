/*
 * Decides whether a document object is edited with OnlyOffice. The decision needs a module license
 * held by the session owner and a file type that appears in the whitelist from the session's
 * general settings.
 */
using System;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class DocumentUtils
    {
        public static bool IsEditedWithOnlyOffice(ISession session, ICoreDataObject coreDataObject)
        {
            // license check
            if (session == null || coreDataObject == null)
            {
                return false;
            }

            // A null Owner counts as unlicensed.
            var isOnlyOfficeLicensed = session.Owner?.IsModuleLicensed("SMARTDESIGNX.ONLYOFFICE") ?? false;
            if (!isOnlyOfficeLicensed)
                return false;

            // Type check of file
            var fileType = coreDataObject[FieldNames.Document.FileType].GetValue<string>();
            // Documents without a file type are never treated as OnlyOffice-editable.
            if (string.IsNullOrEmpty(fileType))
                return false;

            // A missing whitelist at any level of the settings chain yields false; the match
            // ignores case, so "DOCX" matches an entry "docx".
            var whiteList = session.Settings?.General?.OnlyOfficeSettings
                ?.OnlyOfficeFileTypeWhitelist;
            // must not be null --> this would mean !isEditedWithOnlyOffice(the call to "Any" would thow a NullReferenceException)
            return (whiteList ?? Enumerable.Empty<string>())
                .Any(whiteListedFileType => String.Equals(whiteListedFileType, fileType, StringComparison.OrdinalIgnoreCase));

        }
    }
}
