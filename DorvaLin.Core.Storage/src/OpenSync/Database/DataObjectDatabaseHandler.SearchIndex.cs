using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;

using LorleRix.DomainEntity;

using Linq = System.Linq.Expressions.Expression;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
  public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
  {
    /// <summary>
    /// Re-/Creates the search index table. We want to do the least amounts of work, and only perform
    /// it when the object models change. To find out if the object models had changed, we will simply
    /// deserialize the old search index columns table, and compare if it differs to any of our object
    /// defintions' search column definition.
    /// </summary>
    /// <returns>The search index table async.</returns>
    public async Task UpdateSearchIndexTableAsync()
    {
      var existingObjectTypeNames      = _definitionRepository.ObjectTypeNames;
      var previousSearchObjectTypeNames= await GetSearchColumnObjectTypeNamesAsync();
      // The union covers types that are defined now and types indexed last run, so types that have
      // since been removed still reach the delete branch below.
      var allObjectTypeNames           = existingObjectTypeNames.Concat(previousSearchObjectTypeNames).Distinct();

      foreach(var objectTypeName in allObjectTypeNames)
      {
        IObjectTypeDefinition definition;
        // A type that has no definition any more only loses its stored search columns. Its records
        // are not reloaded.
        if(!_definitionRepository.TryGetObjectTypeDefinition(objectTypeName, out definition))
        {
          await DeleteSearchColumnsAsync(objectTypeName);
          continue;
        }

        IReadOnlyCollection<FieldName> previousSearchColumns = await GetOldSearchColumnsAsync(objectTypeName);
        // A null column list is treated as empty. A type that drops every search column still
        // differs from a non-empty stored list and is rebuilt.
        IReadOnlyList<FieldName> currentSearchColumns        = definition.SearchColumnNames ?? Array.Empty<FieldName>();

        // Records are reloaded and their entries rebuilt only when the stored column list differs
        // from the definition. An unchanged type costs one read of its stored columns.
        if(!SearchColumnsDiffer(previousSearchColumns, currentSearchColumns))
          continue;

        // every record of the type (no search term)
        var allDataObjects = await SearchDataObjectsAsync((string) objectTypeName, string.Empty);

        await UpdateSearchTable(allDataObjects);
        // The new columns are stored only after the rebuild, so if the rebuild throws, the next
        // run still sees a difference and retries.
        await SetSearchColumnsAsync(objectTypeName, currentSearchColumns);
      }

      // The stored list of type names is replaced by the current definitions, so deleted types are
      // not visited again.
      await SetSearchColumnObjectTypeNamesAsync(_definitionRepository.ObjectTypeNames);
    }
  }
}
