using System.Collections.Generic;
using LorleRix.DomainEntity;
// ReSharper disable ArrangeAccessorOwnerBody 

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое архивного сгенерированного отчёта. Состоит из идентификатора (GUID) каждого сгенерированного отчёта
    /// </summary>    
    public class ArchiveDocumentReportContent : ReportContent
    {
        /// <summary>
        /// Идентификаторы документов сгенерированного отчёта (один или более включённых шаблонов отчётов)
        /// </summary>
        public IReadOnlyCollection<GUID> DocumentGuids { get; }

        /// <summary>
        /// The collection is stored as passed, with no null or empty check and no copy, so callers
        /// must not mutate the underlying list after construction if they expect a stable set of
        /// ids.
        /// </summary>
        public ArchiveDocumentReportContent(GUID dataObjectGuid, GUID templateGuid, IReadOnlyCollection<GUID> documentGuids) : base(dataObjectGuid, templateGuid)
        {
            DocumentGuids = documentGuids;
        }
    }
}
