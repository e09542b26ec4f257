using VelreRa.Storage;
using LorleRix.DomainEntity;

// ReSharper disable ArrangeAccessorOwnerBody

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое сгенерированного отчёта. Состоит из ссылки на файл с сохранёнными метаданными - описывает данные, полученные в отчёте, и файл с сохранёнными данными - данные сериализованы в формат JSON
    /// </summary>        
    public class PartialJsonReportContent : ReportContent
    {
        /// <summary>
        /// Файл с сохранёнными метаданными - описывает данные, сохраняемые в ContentFile
        /// </summary>
        public ICrossPlatformFile MetadataFile { get; }
        /// <summary>
        /// Файл с сохранёнными данными - данные сериализованы в формат JSON
        /// </summary>
        public ICrossPlatformFile ContentFile { get; }


        /// <summary>
        /// Both files are stored as given and neither is checked for null; the metadata file
        /// describes the content file, so consumers should treat the two as a pair from one
        /// generation.
        /// </summary>
        public PartialJsonReportContent(GUID dataObjectGuid, GUID templateGuid, ICrossPlatformFile metadataFile, ICrossPlatformFile contentFile) : base(dataObjectGuid, templateGuid)
        {
            MetadataFile = metadataFile;
            ContentFile = contentFile;
        }
    }
}
