/*
 * A listener attribute fixed to the wildcard "*", so the marked listener applies to every object
 * type.
 */
namespace DorvaLin.Core.Framework.Data.Listener
{
    public class CoreDataObjectListenerForAllObjectTypeNamesAttribute : CoreDataObjectListenerAttribute
    {
        public CoreDataObjectListenerForAllObjectTypeNamesAttribute() : base("*")
        {
        }
    }
}
