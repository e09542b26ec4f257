using System.Collections.Generic;

namespace LorleRix.DomainEntity.Gbt
{
    /// <summary>
    /// What a .gbt file names: an object type and the ids of records of that type.
    /// </summary>
    public class GbtFileContent
    {
        public ObjectTypeName ObjectTypeName { get; }

        public List<GUID> Guids { get; }

        public GbtFileContent(ObjectTypeName objectTypeName, List<GUID> guids)
        {
            ObjectTypeName = objectTypeName;
            Guids = guids;
        }
    }
}
