/*
 * Lists primary and secondary saving handlers as two separate sequences.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Saver.Handler
{
    public interface IDataObjectSavingHandlerRepository
    {
        IEnumerable<IDataObjectPrimarySavingHandler> PrimaryHandlers { get; }
        IEnumerable<IDataObjectSecondarySavingHandler> SecondaryHandlers { get; }
    }
}
