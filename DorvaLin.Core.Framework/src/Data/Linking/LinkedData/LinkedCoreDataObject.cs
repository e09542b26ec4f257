
/*
 * An immutable pair of a link and the core data object it points to, both set in the constructor.
 */
namespace DorvaLin.Core.Framework.Data.Linking.LinkedData
{
    internal class LinkedCoreDataObject : ILinkedCoreDataObject
    {
        public ICoreDataObject Target { get; }
        public ICoreLink       Link   { get; }

        internal LinkedCoreDataObject( ICoreDataObject targetCoreDataObject, ICoreLink link )
        {
            Target = targetCoreDataObject;
            Link   = link;
        }
    }
}
