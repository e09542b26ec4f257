/*
 * Returns the value given at construction from both reads; the event accessors discard handlers,
 * so subscribing keeps no reference, and OnUnload has nothing to release.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Evaluators
{
    /// <summary>
    /// Gives one fixed value; it never changes, so ValueChanged is never raised.
    /// </summary>
    public class StaticValueEvaluator<TValue> : IValueEvaluator<TValue>
    {
        private readonly TValue _value;

        public StaticValueEvaluator(TValue value)
        {
            _value = value;
        }

        public event ValueEvaluatorEventHandler ValueChanged
        {
            add { }
            remove { }
        }

        public TValue GetValue(TValue defaultValue = default)
        {
            // The caller's default is ignored, even when the stored value is null.
            return _value;
        }

        public Task<TValue> GetValueAsync(TValue defaultValue = default, CancellationToken cancellationToken = default)
        {
            // Completes at once; the cancellation token is not observed.
            return Task.FromResult(_value);
        }

        public void OnUnload()
        {
        }
    }
}
