/*
 * Exposes an exported context: whether it is empty, its main item, and items looked up by role.
 */
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    public interface IExportedContext
    {
        bool IsEmpty { get; }
        IContextItem Main { get; }

        bool TryGetWithRole(string role, out IContextItem contextItem);
    }
}
