/*
 * Untyped evaluator base that raises ValueChanged with the evaluator itself as the only argument,
 * plus an OnUnload method.
 */
namespace DorvaLin.Core.Framework.Common.Evaluators
{
    public delegate void ValueEvaluatorEventHandler(IValueEvaluator valueEvaluator);

    public interface IValueEvaluator
    {
        event ValueEvaluatorEventHandler ValueChanged;

        void OnUnload();
    }
}
