/*
 * Rewrites the stored data objects of two object types in a single migration transaction. Each
 * stored row is turned into a data object by the util and then back into a new stored row. That
 * row is written with InsertOrReplace, so other object types are left untouched.
 */
using System.Linq;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Migration
{
    public sealed class DependentDataObjectParentGuidMigration : OpenSyncDatabaseMigration
    {
        private readonly OfflineDataObjectUtil _dataObjectUtil;

        /// <summary>
        /// This has no initializer and the constructor does not set it, so it stays 0.
        /// </summary>
        public override int From { get; } 

        public DependentDataObjectParentGuidMigration(OfflineDataObjectUtil dataObjectUtil)
        {
            _dataObjectUtil = dataObjectUtil;
        }

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            // Select is deferred, so both conversions run for each row only as the foreach below
            // enumerates the sequence.
            var dependentDataObjects = transaction.Query<Model.OpenSyncDataObject>(dataObject => dataObject.ObjectTypeName == "GWOPPORTUNITYPOS" ||
                                                                                                 dataObject.ObjectTypeName == "BSVOUCHERPOS")
                                                  .Select(dataObject => _dataObjectUtil.CreateDataObject(dataObject))
                                                  .Select(dataObject => _dataObjectUtil.CreateOpenSyncDataObject(dataObject));

            foreach (var dataObject in dependentDataObjects)
            {
                transaction.InsertOrReplace(dataObject);
            }
        }
    }
}
