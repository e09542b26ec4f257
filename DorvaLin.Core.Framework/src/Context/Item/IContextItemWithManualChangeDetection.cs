/*
 * Declares a change-detecting item whose change check runs when it is called.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithManualChangeDetection : IContextItemWithChangeDetection
    {
        Task CheckForChangesAsync();
    }
}
