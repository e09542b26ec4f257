/*
 * Read-only list of wrapped data objects, as produced by the factory's mass-data methods.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreMassData
    {
        IReadOnlyList<ICoreDataObject> Objects { get; }

    }
}
