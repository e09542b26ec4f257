using System.Collections.Generic;
using DorvaLin.Core.Base.Service;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Databases.SQLite;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Document.Cache;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using DorvaLin.Core.Storage.Metadata;
using DorvaLin.Core.Storage.Metadata.Loading;
using DorvaLin.Core.Storage.Metadata.Storage;

namespace DorvaLin.Core.Storage.Properties
{
    /// <summary>
    /// The services of this assembly that the app registers besides the ones it names itself,
    /// among them the internal implementations only this assembly can name.
    /// </summary>
    public static class StorageAssemblyInfo
    {
        public static IEnumerable<IServiceDeclaration> ServiceDeclarations { get; } = new IServiceDeclaration[]
        {
            new ServiceImplementation<IDatabaseConnectionFactory, SQLiteConnectionFactory>(),
            new ServiceImplementation<IDatabaseRepository, SQLiteDatabaseRepository>(),
            new ServiceImplementation<Metadata.Storage.IMetadataStorageRepository, MetadataStorageRepository>(),
            new ServiceImplementation<IMetadataLoaderRepository, MetadataLoaderRepository>(),
            new ServiceAlias<IMetadataLoaderController, IMetadataLoaderRepository>(),
            new ServiceAlias<IMetadataUpdateController, IMetadataLoaderRepository>(),
            new ServiceImplementation<IMetadataRepository, MetadataRepository>(),
            new ServiceImplementation<IMetadataSynchronizer, MetadataSynchronizer>(),
            new ServiceImplementation<IMetadataCachingController, MetadataCachingController>(),
            new ServiceImplementation<IResourceSynchronizer, ResourceSynchronizer>(),
            new ServiceImplementation<IDocumentCheckoutStorageStrategy, InternalFolderDocumentCheckoutStorageStrategy>(),
            new ServiceImplementation<ReadOnlyDocumentFileCache, ReadOnlyDocumentFileCache>(),
            new ServiceImplementation<CheckedOutDocumentFileCache, CheckedOutDocumentFileCache>(),
        };
    }
}
