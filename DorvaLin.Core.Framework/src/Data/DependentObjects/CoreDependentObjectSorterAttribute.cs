/*
 * Attribute that marks a type as the dependent-object sorter for one object type; the type's name
 * is given as a string and cast to ObjectTypeName.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.DependentObjects
{
    public class CoreDependentObjectSorterAttribute : AppConstructAttribute
    {
        public ObjectTypeName ObjectTypeName { get; }

        public CoreDependentObjectSorterAttribute(string objectTypeName) : base()
        {
            ObjectTypeName = (ObjectTypeName)objectTypeName;
        }
    }
}
