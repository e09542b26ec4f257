/*
 * Declares a data-object initializer that is additionally given an ExpensesType through SetType.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    public interface IExpensesObjectTypeInitializer : IDataObjectInitializer
    {
        void SetType(ExpensesType type);
    }
}
