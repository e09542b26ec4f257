using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Databases.SQLite;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Migration;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Storage on a real SQLite file in a temporary folder.
    /// </summary>
    public class StorageTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dorvalin-storage-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private IDatabaseConnection OpenConnection(string fileName)
        {
            return new SQLiteConnectionFactory().Create(Path.Combine(_folder, fileName));
        }

        [Fact]
        public async Task DataObjectIsStoredAndQueriedBackAfterReopeningTheFile()
        {
            var connection = OpenConnection("opensync.db");
            await connection.RunInTransactionAsync(transaction => transaction.CreateTable<OpenSyncDataObject>());

            Assert.True(await connection.InsertAsync(new OpenSyncDataObject
            {
                ObjectTypeName = "ADDRESS", Gguid = "0A1", Content = "{\"NAME\":\"Miller\"}", ChangeType = SyncOperationType.Create
            }));
            // The same record id under another type is another record.
            Assert.True(await connection.InsertAsync(new OpenSyncDataObject { ObjectTypeName = "APPOINTMENT", Gguid = "0A1", Content = "{}" }));
            // Type and id together are unique: a second insert is refused, not thrown.
            Assert.False(await connection.InsertAsync(new OpenSyncDataObject { ObjectTypeName = "ADDRESS", Gguid = "0A1", Content = "{}" }));
            await connection.CloseAsync();

            // A closed connection answers nothing instead of reopening the file.
            Assert.Null(await connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>(entry => entry.Gguid == "0A1"));

            var reopened = OpenConnection("opensync.db");
            var stored = await reopened.QueryFirstOrDefaultAsync<OpenSyncDataObject>(
                entry => entry.ObjectTypeName == "ADDRESS" && entry.Gguid == "0A1");
            Assert.Equal("{\"NAME\":\"Miller\"}", stored.Content);
            Assert.Equal(SyncOperationType.Create, stored.ChangeType);
            Assert.Equal(2, await reopened.CountAsync<OpenSyncDataObject>(entry => entry.Gguid == "0A1"));

            var firstByType = await reopened.QueryAsync<OpenSyncDataObject>(query =>
                query.OrderBy(entry => entry.ObjectTypeName, SortOrderDirection.Descending).Take(1));
            Assert.Equal("APPOINTMENT", firstByType.Single().ObjectTypeName);
            await reopened.CloseAsync();
        }

        [Fact]
        public async Task FailingTransactionIsRolledBackAndReported()
        {
            var connection = OpenConnection("opensync.db");
            await connection.RunInTransactionAsync(transaction => transaction.CreateTable<OpenSyncDataObject>());

            await Assert.ThrowsAsync<DatabaseConnectionException>(() => connection.RunInTransactionAsync(transaction =>
            {
                transaction.Insert(new OpenSyncDataObject { ObjectTypeName = "ADDRESS", Gguid = "1", Content = "{}" });
                throw new InvalidOperationException("stop");
            }));

            Assert.Equal(0, await connection.CountAsync<OpenSyncDataObject>());
            await connection.CloseAsync();
        }

        [Fact]
        public async Task MetadataMigrationsRunInOrderFromTheStoredVersion()
        {
            var connection = OpenConnection("metadata.db");
            await connection.RunInTransactionAsync(transaction =>
            {
                transaction.CreateTable<DatabaseInternal>();
                transaction.CreateTable<MetadataInformation>();
                transaction.InsertOrReplace(new DatabaseInternal { Version = 13 });
                transaction.Insert(new MetadataInformation { Type = MetadataType.CraftyApps, SubType = "", Content = "{}" });
                transaction.Insert(new MetadataInformation { Type = MetadataType.Settings, SubType = "GeneralSettings", Content = "{}" });
            });

            // 13 -> 14 removes the stored apps and keeps everything else.
            await connection.RunInTransactionAsync(transaction => new RemoveAppsJsonMigration().Execute(transaction));
            var left = await connection.QueryAsync<MetadataInformation>();
            Assert.Equal(MetadataType.Settings, left.Single().Type);
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);

            // A step that already ran does nothing the second time.
            await connection.RunInTransactionAsync(transaction => new RemoveAppsJsonMigration().Execute(transaction));
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);

            // A step whose start version was never reached refuses to run.
            var error = await Assert.ThrowsAsync<DatabaseConnectionException>(() =>
                connection.RunInTransactionAsync(transaction => new DropFileInformationTableMigration().Execute(transaction)));
            Assert.IsType<InvalidMigrationOrderException>(error.InnerException);
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);
            await connection.CloseAsync();
        }
    }
}
