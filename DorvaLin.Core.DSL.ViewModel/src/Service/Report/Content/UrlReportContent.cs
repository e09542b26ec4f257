using System;
using LorleRix.DomainEntity;

// ReSharper disable ArrangeAccessorOwnerBody

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое сгенерированного отчёта. Состоит из ссылки на адрес в Интернете - скорее всего содержит в себе какой-то документ, доступный в Интернете
    /// </summary>        
    public class UrlReportContent : ReportContent
    {
        /// <summary>
        /// Адрес в Интернете - скорее всего содержит в себе какой-то документ, доступный в Интернете
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// The address is kept as given; nothing checks that it is absolute, reachable or non-null,
        /// so consumers opening it must handle those cases.
        /// </summary>
        public UrlReportContent(GUID dataObjectGuid, GUID templateGuid, Uri uri) : base(dataObjectGuid, templateGuid)
        {
            Uri = uri;
        }
    }
}
