/*
 * Marks a class as a data-object listener for one named object type. EditingOnly limits it to
 * objects being edited.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Listener
{
    public class CoreDataObjectListenerAttribute : AppConstructAttribute
    {
        public ObjectTypeName ObjectTypeName { get; }

        public bool EditingOnly { get; set; }

        public CoreDataObjectListenerAttribute(string objectTypeName)
        {
            // The string argument is assigned through an implicit conversion to ObjectTypeName.
            ObjectTypeName = objectTypeName;
        }
    }
}
