using LorleRix.DomainEntity;

// ReSharper disable ArrangeAccessorOwnerBody 

namespace DorvaLin.Core.DSL.ViewModel.Service.Report.Content
{
    /// <summary>
    /// Представляет содержимое сгенерированного отчёта. Базовый абстрактный класс для описания различных отчётов, содержит в себе информацию об основной сущности отчёта и об использованном шаблоне отчёта
    /// </summary>
    public abstract class ReportContent
    {
        /// <summary>
        /// Идентификатор объекта данных, для которого формируется отчёт
        /// </summary>
        public GUID DataObjectGuid { get; }
        /// <summary>
        /// Идентификатор использованного шаблона отчёта
        /// </summary>
        public GUID TemplateGuid { get; }

        /// <summary>
        /// Protected so only derived content kinds can be created; both identifiers are stored
        /// unchanged, with no validation, and are never reassigned afterwards because the
        /// properties are get-only.
        /// </summary>
        protected ReportContent(GUID dataObjectGuid, GUID templateGuid)
        {
            DataObjectGuid = dataObjectGuid;
            TemplateGuid = templateGuid;
        }
    }
}
