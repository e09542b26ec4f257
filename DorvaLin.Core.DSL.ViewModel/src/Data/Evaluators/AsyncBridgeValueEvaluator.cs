using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators
{
    /// <summary>
    /// A value evaluator whose work is asynchronous. GetValue never blocks: until an evaluation
    /// has completed it returns the default value, starts the evaluation and raises ValueChanged
    /// once the value is there. RaiseValueChanged drops the stored value, so the next read
    /// evaluates again.
    /// </summary>
    public abstract class AsyncBridgeValueEvaluator<TValue> : IValueEvaluator<TValue>
    {
        private readonly object _lock = new object();
        private bool _hasValue;
        private TValue _value;
        private Task _pendingEvaluation;

        public event ValueEvaluatorEventHandler ValueChanged;

        public TValue GetValue(TValue defaultValue = default)
        {
            lock (_lock)
            {
                if (_hasValue)
                {
                    return _value;
                }

                if (_pendingEvaluation == null)
                {
                    _pendingEvaluation = EvaluateAsync(defaultValue);
                }

                return defaultValue;
            }
        }

        public abstract Task<TValue> GetValueAsync(TValue defaultValue = default, CancellationToken cancellationToken = default);

        private async Task EvaluateAsync(TValue defaultValue)
        {
            TValue value;
            try
            {
                value = await GetValueAsync(defaultValue);
            }
            catch
            {
                lock (_lock)
                {
                    _pendingEvaluation = null;
                }

                return;
            }

            lock (_lock)
            {
                _value = value;
                _hasValue = true;
                _pendingEvaluation = null;
            }

            ValueChanged?.Invoke(this);
        }

        protected void RaiseValueChanged()
        {
            lock (_lock)
            {
                _hasValue = false;
                _value = default;
            }

            ValueChanged?.Invoke(this);
        }

        public virtual void OnUnload()
        {
        }
    }
}
