/*
 * Typed evaluator that returns its value synchronously or asynchronously, taking a caller-given
 * fallback that defaults to default(TValue). The async form also takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Evaluators
{
    public interface IValueEvaluator<TValue> : IValueEvaluator
    {
        TValue GetValue(TValue defaultValue = default);

        Task<TValue> GetValueAsync(TValue defaultValue = default, CancellationToken cancellationToken = default);
    }
}
