/*
 * Declares a rule that is registered against one core data object.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    public interface IConsistencyRule
    {
        void Register(ICoreDataObject coreDataObject);
    }
}
