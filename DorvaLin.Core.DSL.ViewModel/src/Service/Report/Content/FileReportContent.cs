using VelreRa.Storage;
using LorleRix.DomainEntity;

// ReSharper disable ArrangeAccessorOwnerBody

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое сгенерированного файлового отчёта. Состоит из ссылки на созданный файл с сохранённым отчётом - скорее всего имеет формат PDF или Word.
    /// </summary>    
    public class FileReportContent : ReportContent
    {
        /// <summary>
        /// Файл с сохранённым отчётом - скорее всего имеет формат PDF или Word
        /// </summary>
        public ICrossPlatformFile ReportFile { get; }

        /// <summary>
        /// The file reference is stored without a null check; any consumer reading ReportFile must
        /// handle a null value if the caller supplied one.
        /// </summary>
        public FileReportContent(GUID dataObjectGuid, GUID templateGuid, ICrossPlatformFile reportFile) : base(dataObjectGuid, templateGuid)
        {
            ReportFile = reportFile;
        }
    }
}
