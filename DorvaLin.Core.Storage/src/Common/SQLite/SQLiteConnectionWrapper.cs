/*
 * Wraps one sqlite-net async connection behind ISQLiteConnectionWrapper. Inserts, drops and table
 * queries go straight to the connection. Writes that touch several rows run through
 * RunInTransactionAsync, which uses a semaphore so that only one of these transactions runs at a
 * time. Deleting a list of entities picks a per-type routine by the exact type argument, and each
 * routine matches rows on that type's key columns. There are also distinct-value lookups for one
 * column and a full-text MATCH search.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Common.SQLite
{
	public sealed class SQLiteConnectionWrapper : ISQLiteConnectionWrapper
	{
		private readonly SQLiteAsyncConnection _connection;
		/// <summary>
		/// The semaphore has a count of 1, so only one transaction body runs at a time. Calls that
		/// skip RunInTransactionAsync do not wait on it.
		/// </summary>
		private readonly System.Threading.SemaphoreSlim _semaphore = new System.Threading.SemaphoreSlim(1);

		public SQLiteConnectionWrapper(string databasePath)
		{
			// ReadWrite with Create opens the file, or creates it if it is missing. FullMutex
			// opens it in serialized threading mode. The trailing true makes sqlite-net store
			// DateTime values as ticks.
			_connection = new SQLiteAsyncConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
		}
	
		/// <summary>
		/// The release is in finally, so an exception in the action still frees the semaphore.
		/// Without it, every later transaction would wait forever.
		/// </summary>
		public async Task RunInTransactionAsync(Action<SQLiteConnection> action)
		{
			await _semaphore.WaitAsync();
			try
			{
				await _connection.RunInTransactionAsync(action);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		public async Task<int> DropTableAsync<T>() where T : new()
		{
			return await _connection.DropTableAsync<T>();
		}

		public async Task<int> InsertAsync(object item)
		{
			return await _connection.InsertAsync(item);
		}

		public async Task<int> InsertOrReplaceAsync(object item)
		{
			return await _connection.InsertOrReplaceAsync(item);
		}

		public ITableQuery<T> Table<T>() where T : new()
		{
			return new TableQueryWrapper<T>(_connection.Table<T>());
		}

		/// <summary>
		/// All items are enumerated inside one transaction, so the rows are written together, or
		/// rolled back together if any InsertOrReplace throws.
		/// </summary>
		public async Task InsertOrReplaceAllAsync<T>(IEnumerable<T> items) where T : new()
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (T item in items)
				{
					sqLiteConnection.InsertOrReplace(item);
				}
			});
		}

		public async Task DeleteAsync<T>(System.Linq.Expressions.Expression<Func<T, bool>> filter) where T : new()
		{
			await RunInTransactionAsync(sqLiteConnection => sqLiteConnection.Table<T>().Delete(filter));
		}

		public async Task DeleteAllAsync<T>() where T : new()
		{
			await RunInTransactionAsync(connection => connection.DeleteAll<T>());	
		}

		/// <summary>
		/// The type test compares T for exact equality, so a subclass of a listed type falls
		/// through to the exception. OfType then keeps only the elements of the matched type.
		/// </summary>
		public async Task DeleteAllAsync<T>(IEnumerable<T> itemsToDelete) where T : IDeletable, new()
		{
			if (typeof(T) == typeof(OpenSync.Database.Model.OpenSyncDataObject))
			{
				await DeleteOpenSyncDataObjects(itemsToDelete.OfType<OpenSync.Database.Model.OpenSyncDataObject>());
			}
			else if (typeof(T) == typeof(OpenSync.Database.Model.OpenSyncLink))
			{
				await DeleteOpenSyncLinks(itemsToDelete.OfType<OpenSync.Database.Model.OpenSyncLink>());
			}
			else if (typeof(T) == typeof(OpenSync.Database.Model.OpenSyncView))
			{
				await DeleteOpenSyncViews(itemsToDelete.OfType<OpenSync.Database.Model.OpenSyncView>());
			}
			else if (typeof(T) == typeof(OpenSync.Database.Model.OpenSyncSalesList))
			{
				await DeleteOpenSyncSalesList(itemsToDelete.OfType<OpenSync.Database.Model.OpenSyncSalesList>());
			}
			else if (typeof(T) == typeof(Metadata.Models.MetadataInformation))
			{
				await DeleteMetadataInformation(itemsToDelete.OfType<Metadata.Models.MetadataInformation>());
			}
			else if (typeof(T) == typeof (OpenSync.Database.Model.OpenSyncSearchDataObject))
			{
				await DeleteOpenSyncSearchDataObjects(itemsToDelete.OfType<OpenSync.Database.Model.OpenSyncSearchDataObject>());
			}
			else if (typeof(T) == typeof(Metadata.Models.FileInformation))
			{
				await DeleteFileInformation(itemsToDelete.OfType<Metadata.Models.FileInformation>());
			}
			else
			{
				// Any T without a branch above is rejected here, before any transaction starts.
				throw new NotImplementedException("The delete implementation for the type T is missing");
			}
		}

		private async System.Threading.Tasks.Task DeleteOpenSyncSearchDataObjects(IEnumerable<OpenSync.Database.Model.OpenSyncSearchDataObject> openSyncSearchDataObjects)
		{
			// The ids are copied to an array first, so the enumerable is read once, outside the
			// transaction. The delete then removes every row whose Id is in the array, as one
			// statement.
			string[] ids = openSyncSearchDataObjects.Select(searchdo => searchdo.Id).ToArray();

			await RunInTransactionAsync(
				con => con.Table<OpenSync.Database.Model.OpenSyncSearchDataObject>().Delete(entry => ids.Contains(entry.Id)));
		}

		/// <summary>
		/// Maps T's property name to its column name through a TableMapping built without create
		/// flags. It then reads each distinct value of that column through SimpleResult. For
		/// example, ("Name") on a string column runs SELECT DISTINCT &lt;column&gt; as Result FROM
		/// &lt;table&gt;.
		/// </summary>
		public async Task<IEnumerable<TResult>> GetDistinctValues<T, TResult>(string columnName) where T : new()
		{
			TableMapping tableMapping = new TableMapping(typeof(T), CreateFlags.None);
			TableMapping.Column columnMapping = tableMapping.FindColumnWithPropertyName(columnName);

			// TResult must be exactly the mapped property type, such as string for a string
			// property. Otherwise the query is not run.
			if (columnMapping.ColumnType != typeof(TResult))
			{
				throw new InvalidCastException("You have to provide the correct type for this column");
			}

			var result = await _connection.QueryAsync<SimpleResult<TResult>>("SELECT DISTINCT " + columnMapping.Name + " as Result FROM " + tableMapping.TableName);

			return result.Select(value => value.Result);
		}


		/// <summary>
		/// Runs a full-text MATCH over T's table with the search term turned into prefix terms,
		/// ordered by matchinfo(table, 'y') in descending order.
		/// </summary>
		public async Task<IEnumerable<T>> Matches<T>(string searchTerm) where T : OpenSync.Database.Model.OpenSyncSearchDataObject, new()
		{
			TableMapping tableMapping = new TableMapping(typeof(T), CreateFlags.None);

			// Each % becomes *, and the term is split on spaces with empty entries dropped. The
			// words are joined with "* ", and a final * is added when it is missing. For example,
			// "foo  bar" gives "foo* bar*", "ab%" stays "ab*", and an empty term gives "*".
			string modifiedSearchTerm = string.Join("* ", searchTerm.Replace("%", "*").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			if (!modifiedSearchTerm.EndsWith("*", StringComparison.OrdinalIgnoreCase))
			{
				modifiedSearchTerm = modifiedSearchTerm + '*';
			}

			string query = "SELECT " + "* FROM " + tableMapping.TableName 
				+ " WHERE " + tableMapping.TableName + " MATCH ?"
				+ " ORDER BY matchinfo(" + tableMapping.TableName + ", 'y') DESC;";
			
			// The search term is bound as the ? parameter. The table name is concatenated into the
			// query.
			return await _connection.QueryAsync<T>(query, modifiedSearchTerm);
		}

		/// <summary>
		/// Rows are matched on both ObjectTypeName and Gguid, so the same Gguid under another type
		/// name is kept. Each item gets its own delete, and all of them share one transaction.
		/// </summary>
		private async Task DeleteOpenSyncDataObjects(IEnumerable<OpenSync.Database.Model.OpenSyncDataObject> dataObjectsToDelete)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (OpenSync.Database.Model.OpenSyncDataObject dataObject in dataObjectsToDelete)
				{
					// Both values are turned into string locals before the predicate is built, so
					// the expression compares the columns with plain strings.
					string tempGuid = dataObject.Gguid.ToString();
					string tempObjectTypeName = dataObject.ObjectTypeName.ToString();

					sqLiteConnection.Table<OpenSync.Database.Model.OpenSyncDataObject>()
						.Delete(data => data.ObjectTypeName == tempObjectTypeName && data.Gguid == tempGuid);
				}
			});
		}

		/// <summary>
		/// Links, views and sales lists each delete by Guid alone, with one delete per item inside
		/// a single transaction.
		/// </summary>
		private async Task DeleteOpenSyncLinks(IEnumerable<OpenSync.Database.Model.OpenSyncLink> linksToDelete)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (OpenSync.Database.Model.OpenSyncLink link in linksToDelete)
				{
					sqLiteConnection.Table<OpenSync.Database.Model.OpenSyncLink>()
						.Delete(data => data.Guid == link.Guid);
				}
			});
		}

		private async Task DeleteOpenSyncViews(IEnumerable<OpenSync.Database.Model.OpenSyncView> viewsToDelete)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (OpenSync.Database.Model.OpenSyncView view in viewsToDelete)
				{
					sqLiteConnection.Table<OpenSync.Database.Model.OpenSyncView>()
						.Delete(viewEntry => viewEntry.Guid == view.Guid);
				}
			});
		}

		private async Task DeleteOpenSyncSalesList(IEnumerable<OpenSync.Database.Model.OpenSyncSalesList> salesListsToDelete)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (OpenSync.Database.Model.OpenSyncSalesList list in salesListsToDelete)
				{
					sqLiteConnection.Table<OpenSync.Database.Model.OpenSyncSalesList>()
						.Delete(salesList => salesList.Guid == list.Guid);
				}
			});
		}

		private async Task DeleteMetadataInformation(IEnumerable<Metadata.Models.MetadataInformation> metadataInformation)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (Metadata.Models.MetadataInformation meta in metadataInformation)
				{
					// Metadata rows are keyed by the pair Type and SubType. Every row that has
					// both values is removed.
					sqLiteConnection.Table<Metadata.Models.MetadataInformation>()
						.Delete(metaEntry => metaEntry.Type == meta.Type && metaEntry.SubType == meta.SubType);
				}
			});
		}

		private async Task DeleteFileInformation(IEnumerable<Metadata.Models.FileInformation> fileInformation)
		{
			await RunInTransactionAsync(sqLiteConnection =>
			{
				foreach (Metadata.Models.FileInformation file in fileInformation)
				{
					// File rows match on Path together with Key. The same path under a different
					// key is kept.
					sqLiteConnection.Table<Metadata.Models.FileInformation>()
						.Delete(metaEntry => metaEntry.Path == file.Path && metaEntry.Key == file.Key);
				}
			});
		}

		public async Task CloseAsync()
		{
			await _connection.CloseAsync();
		}
	}
}
