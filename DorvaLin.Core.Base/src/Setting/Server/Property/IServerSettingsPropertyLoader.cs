using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Setting.Server.Property
{
    /// <summary>
    /// A collection that reduces redundant code by type inferencing of the generic methods
    /// </summary>
    public interface IServerSettingsPropertyLoader
    {
        /// <summary>
        /// Lists the property groups that should be fetched from the server based on the passed in 
        /// list of object type names
        /// </summary>
        IEnumerable<string> GetPropertyGroups(IEnumerable<ObjectTypeName> availableObjectTypeNames);

        /// <summary>
        /// Loads the server's settings from the set of configured object types (like db1:folder1:taskW) 
        /// and additional groups into an enumable
        /// </summary>
        Task LoadSettingsAsync(IEnumerable<ObjectTypeName> availableObjectTypeNames, IEnumerable<string> additionalGroups);
    }
}
