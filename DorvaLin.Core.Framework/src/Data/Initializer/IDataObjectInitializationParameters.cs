using System.Collections.Generic;
using VelreRa.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Permission.Level;
using LorleRix.DomainEntity;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace DorvaLin.Core.Framework.Data.Initializer {
    /// <summary>
    /// All inputs for setting up a new record: ancestors, links, parents, fields and permissions.
    /// </summary>
    public interface IDataObjectInitializationParameters {
        /// <summary>
        /// If any of the <see cref="LinkDefinitionFromDirectAncestor"/> or <see cref="Parents"/> are
        /// defined then this can't be null.
        /// </summary>
        IAncestorCoreDataObjectCollection AncestorDataObjects { get; }

        /// <summary>
        /// Will be null if no direct ancestor is set.
        /// </summary>
        ICoreLinkDefinition LinkDefinitionFromDirectAncestor { get; }

        /// <summary>
        /// Links to create from other records.
        /// </summary>
        IReadOnlyCollection<IDataObjectInitialLink> Links { get; }

        IDataObjectInitialParents Parents { get; }

        /// <summary>
        /// The type value for the new record.
        /// </summary>
        string XrmType { get; }

        /// <summary>
        /// Field values to set, keyed by field name.
        /// </summary>
        IReadOnlyDictionary<FieldName, object> OptionalFields { get; }

        IReadOnlyCollection<IDataObjectInitialPermissionEntry> PermissionsEntries { get; }

        /// <summary>
        /// Null keeps the default foreign-access level.
        /// </summary>
        CoreForeignAccessPermissionLevelType? ForeignAccessPermissionLevel { get; }

        IStreamProvider StreamProvider { get; }

        /// <summary>
        /// Extra parameters that are looked up by their type.
        /// </summary>
        IEnumerable<object> CustomParameters { get; }

        /// <summary>
        /// Returns false when no parameter of that type was passed.
        /// </summary>
        bool TryGetCustomParameter<TParameter>( out TParameter parameter ) where TParameter : class;
    }
}
