/*
 * Marks a backing value generator type for discovery and names the object type whose links it
 * describes; the repository registers the generator under that name.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    public class CustomBackingValueGeneratorAttribute : AppConstructAttribute
    {
        public ObjectTypeName ObjectTypeName { get; }

        public CustomBackingValueGeneratorAttribute( string objectTypeName )
        {
            ObjectTypeName = objectTypeName;
        }
    }
}
