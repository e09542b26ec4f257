using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Evaluators
{
    /// <summary>
    /// Stands for a value that is not defined: every read gives the caller's default value, and
    /// ValueChanged is never raised.
    /// </summary>
    public class DefaultValueEvaluator<TValue> : IValueEvaluator<TValue>
    {
        public event ValueEvaluatorEventHandler ValueChanged
        {
            add { }
            remove { }
        }

        public TValue GetValue(TValue defaultValue = default)
        {
            return defaultValue;
        }

        public Task<TValue> GetValueAsync(TValue defaultValue = default, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(defaultValue);
        }

        public void OnUnload()
        {
        }
    }
}
