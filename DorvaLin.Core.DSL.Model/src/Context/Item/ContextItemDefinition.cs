using System.Linq;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// Base class for a context item definition. Context items define the way data is requested from the back-end
    /// and how it is used in later operations, such as linking.
    /// </summary>
    public abstract class ContextItemDefinition
    {
    }
}
