/*
 * Declares a handle through which a registered condition is evaluated again.
 */
namespace DorvaLin.Core.Framework.Condition
{
    public interface IConditionToken
    {
        void Reevaluate();
    }
}
