/*
 * Declares a strategy that gets its shared context through Initialize and then fetches a
 * ZaldetorMimeMessage asynchronously, which the caller can cancel through the
 * CancellationTokenSource it passes in.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Rest;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField
{
    public interface IFormattedFieldLoadingStrategy
    {
        void Initialize(IFormattedFieldLoadingStrategyContext context);
        bool EnabledCondition { get; }
        bool ShowAsHtml { get; }
        Task<ZaldetorMimeMessage> GetFormattedNote(CancellationTokenSource cancellationTokenSource);
    }
}
