/*
 * Tags apply only to a non-null object type definition that is marked taggable and is not the
 * report type.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class TagUtils
    {
        public static bool AreTagsSupported(IObjectTypeDefinition objectTypeDefinition)
        {
            return objectTypeDefinition != null && objectTypeDefinition.IsTaggable && objectTypeDefinition.ObjectType.Name != ObjectTypeNames.Report;
        }
    }
}
