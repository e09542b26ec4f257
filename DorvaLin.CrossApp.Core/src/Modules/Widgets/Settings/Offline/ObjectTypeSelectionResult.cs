/*
 * Holds a chosen list of object type names and answers whether nothing was chosen.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public class ObjectTypeSelectionResult
    {
        public IList<ObjectTypeName> ObjectTypeNames { get; }

        public ObjectTypeSelectionResult(IList<ObjectTypeName> objectTypeNames)
        {
            ObjectTypeNames = objectTypeNames;
        }

        public bool NoneSelected()
        {
            // A null list counts the same as an empty one, so both return true.
            return !(ObjectTypeNames?.Any() ?? false);
        }
    }
}
