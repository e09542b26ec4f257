/*
 * Declares a change-detecting item that creates enumerators over its data objects; the options may
 * be omitted.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Enumeration;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithDataObjectEnumerator : IContextItemWithChangeDetection
    {
        ICoreDataObjectEnumerator CreateEnumerator(CoreDataObjectEnumerationOptions options = null);
    }
}
