using VelreRa.Storage;
using LorleRix.DomainEntity;

// ReSharper disable ArrangeAccessorOwnerBody

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое сгенерированного отчёта. Состоит из ссылки на файл с сохранёнными данными - данные сериализованы в формат JSON
    /// </summary>        
    public class JsonReportContent : ReportContent
    {
        /// <summary>
        /// Файл с сохранёнными данными - данные сериализованы в формат JSON
        /// </summary>
        public ICrossPlatformFile ReportFile { get; }


        /// <summary>
        /// Same shape as the file-based content, but the file holds JSON data; the reference is
        /// kept as given, with no null or format check.
        /// </summary>
        public JsonReportContent(GUID dataObjectGuid, GUID templateGuid, ICrossPlatformFile reportFile) : base(dataObjectGuid, templateGuid)
        {
            ReportFile = reportFile;
        }
    }
}
