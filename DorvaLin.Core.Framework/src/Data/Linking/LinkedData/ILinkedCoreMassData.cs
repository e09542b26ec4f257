using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Linking.LinkedData
{
    /// <summary>
    /// The records linked to a data object, counted and enumerable.
    /// </summary>
    public interface ILinkedCoreMassData : IReadOnlyCollection<ILinkedCoreDataObject>
    {
    }
}
