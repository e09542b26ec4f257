/*
 * Wraps one lazily opened SQLite async connection behind IDatabaseConnection and lets only one
 * operation use it at a time through a one-slot semaphore. Each public operation waits on the
 * semaphore, gets the connection from TryGetConnection, runs a sqlite-net call, wraps any failure
 * in DatabaseConnectionException and releases in a finally block. The filter and query-builder
 * overloads both go through GetNativeQuery, which starts from the whole table and lets the nested
 * SQLiteDatabaseQuery apply Where, OrderBy, Skip and Take. After CloseAsync, every operation
 * returns an empty, zero, false or default result, or does nothing, instead of reopening.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Databases.SQLite;

internal class SQLiteDatabaseConnection : IDatabaseConnection
{
    /// <summary>
    /// File path handed to SQLiteAsyncConnection when the connection is first opened.
    /// </summary>
    private readonly string _databasePath;
    /// <summary>
    /// The single shared connection. It is null until the first TryGetConnection and null again
    /// after CloseAsync.
    /// </summary>
    private SQLiteAsyncConnection _existingConnection;
    /// <summary>
    /// Set by CloseAsync and never reset, so once true, TryGetConnection will not open a new
    /// connection.
    /// </summary>
    private bool _closed;
    /// <summary>
    /// Initial count 1 lets one operation hold the connection at a time. SemaphoreSlim is not
    /// reentrant, so code running while it is held must not call another method of this class, or
    /// it waits forever.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);

    public SQLiteDatabaseConnection(string databasePath)
    {
        this._databasePath = databasePath;
    }

    /// <summary>
    /// Callers must already hold _semaphore, because this reads and assigns _existingConnection
    /// without any locking of its own. It returns false only when the connection has been closed.
    /// </summary>
    private bool TryGetConnection(out SQLiteAsyncConnection connection)
    {
        connection = null;

        if (this._closed)
        {
            return false;
        }

        if (this._existingConnection == null)
        {
            // Create makes the database file if it is missing. NoMutex leaves serialization to
            // this class's semaphore. With storeDateTimeAsTicks set, DateTime values are stored as
            // tick counts.
            this._existingConnection = new SQLiteAsyncConnection(
                databasePath: this._databasePath,
                openFlags: SQLiteOpenFlags.ReadWrite |
                           SQLiteOpenFlags.Create |
                           SQLiteOpenFlags.NoMutex,
                storeDateTimeAsTicks: true);

            SQLiteConnectionWithLock syncConnection = this._existingConnection.GetConnection();
            syncConnection.SkipLock = true; // Because we are only going to have one connection, use this so that we don't lock every single query
        }

        connection = this._existingConnection;
        // The field was assigned above if it was null, so this returns true. False only comes from
        // the closed branch.
        return connection != null;
    }

    public async Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
        where TEntity : new()
    {
        return await this.CountAsync<TEntity>(connection => this.GetNativeQuery(connection, filter));
    }

    public async Task<int> CountAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
        where TEntity : new()
    {
        return await this.CountAsync<TEntity>(connection => this.GetNativeQuery(connection, query));
    }

    /// <summary>
    /// Shared body of both public CountAsync overloads. The query factory runs inside the try while
    /// the semaphore is held, so exceptions from the caller's query action are wrapped as well.
    /// </summary>
    private async Task<int> CountAsync<TEntity>(Func<SQLiteAsyncConnection, AsyncTableQuery<TEntity>> nativeQueryFunc)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                 connection: out var connection))
            {
                return await nativeQueryFunc.Invoke(
                    arg: connection).CountAsync();
            }

            // Reached only after CloseAsync; a closed connection counts as zero rows.
            return 0;
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing count query.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    public async Task<TEntity> QueryFirstOrDefaultAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
        where TEntity : new()
    {
        return await this.QueryFirstOrDefaultAsync(
            nativeQueryFunc: connection => this.GetNativeQuery(
                connection: connection,
                filter: filter));
    }

    public async Task<TEntity> QueryFirstOrDefaultAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
        where TEntity : new()
    {
        return await this.QueryFirstOrDefaultAsync(
            nativeQueryFunc: connection => this.GetNativeQuery(
                connection: connection,
                query: query));
    }

    /// <summary>
    /// Shared body of the FirstOrDefault overloads. It yields default(TEntity), which is null for
    /// reference types, both when no row matches and when the connection is closed.
    /// </summary>
    private async Task<TEntity> QueryFirstOrDefaultAsync<TEntity>(Func<SQLiteAsyncConnection, AsyncTableQuery<TEntity>> nativeQueryFunc)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                return await nativeQueryFunc.Invoke(
                    arg: connection).FirstOrDefaultAsync();
            }

            return default(TEntity);
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing query.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    public async Task<IReadOnlyList<TEntity>> QueryAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
        where TEntity : new()
    {
        return await this.QueryAsync(
            nativeQueryFunc: connection => this.GetNativeQuery(
                connection: connection,
                filter: filter));
    }

    public async Task<IReadOnlyList<TEntity>> QueryAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
        where TEntity : new()
    {
        return await this.QueryAsync(
            nativeQueryFunc: connection => this.GetNativeQuery(
                connection: connection,
                query: query));
    }

    /// <summary>
    /// Shared body of the list overloads. A closed connection gives an empty list rather than an
    /// error.
    /// </summary>
    private async Task<IReadOnlyList<TEntity>> QueryAsync<TEntity>(Func<SQLiteAsyncConnection, AsyncTableQuery<TEntity>> nativeQueryFunc)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                return await nativeQueryFunc.Invoke(
                    arg: connection).ToListAsync();
            }

            return [];
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing query.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Turns a filter into a query-builder action so both overload families share one path. A null
    /// filter becomes a null action, which returns the whole table unfiltered.
    /// </summary>
    private AsyncTableQuery<TEntity> GetNativeQuery<TEntity>(SQLiteAsyncConnection connection, Expression<Func<TEntity, bool>> filter)
        where TEntity : new()
    {
        return this.GetNativeQuery<TEntity>(
            connection: connection,
            query: filter != null ? (databaseQuery) => databaseQuery.Where(filter) : null);
    }

    /// <summary>
    /// Starts from Table&lt;TEntity&gt;() and, if an action is given, lets it build through the
    /// wrapper. Each wrapper call replaces Query with the query it returns, so reading
    /// wrapper.Query afterwards picks up every step in order.
    /// </summary>
    private AsyncTableQuery<TEntity> GetNativeQuery<TEntity>(SQLiteAsyncConnection connection, Action<IDatabaseQuery<TEntity>> query)
        where TEntity : new()
    {
        var query1 = connection.Table<TEntity>();
        if (query != null)
        {
            var wrapper = new SQLiteDatabaseQuery<TEntity>(query1);
            query.Invoke(wrapper);

            query1 = wrapper.Query;
        }
        return query1;
    }

    /// <summary>
    /// A name is found only when the lambda body is a plain member access. For example, x =&gt;
    /// (object)x.Id has a conversion body, so it returns an empty list without querying.
    /// </summary>
    public async Task<IReadOnlyList<TResult>> QueryDistinctValuesAsync<TEntity, TResult>(Expression<Func<TEntity, TResult>> propertyExpression)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                var propertyName = (propertyExpression?.Body as MemberExpression)?.Member.Name;
                if (string.IsNullOrEmpty(propertyName))
                {
                    return [];
                }

                var mapping = await connection.GetMappingAsync<TEntity>();
                var column = mapping.FindColumnWithPropertyName(propertyName);
                // Needs an exact type match. An int column requested as long throws here, and the
                // catch below wraps that exception too.
                if (column.ColumnType != typeof(TResult))
                {
                    throw new ArgumentException(
                        message: $"Column type {column.ColumnType} does not match requested type {typeof(TResult).Name}");
                }
                // Table and column names come from the sqlite-net mapping, not from caller text.
                // The alias Result lets each row map onto SQLiteDatabaseQueryValueResult.Result by
                // name.
                var query = $"SELECT DISTINCT {column.Name} as Result FROM {mapping.TableName}";

                return (await connection.QueryAsync<SQLiteDatabaseQueryValueResult<TResult>>(query)).Select((value) => value.Result).ToList();
            }
            return [];
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing query.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Row shape for the distinct query: one settable property whose name matches the SQL alias.
    /// </summary>
    internal class SQLiteDatabaseQueryValueResult<TResult>
    {
        public TResult Result { get; set; }
    }

    /// <summary>
    /// The mapping is built straight from the entity type. MATCH against the table name assumes the
    /// table is an SQLite full-text virtual table.
    /// </summary>
    public async Task<IReadOnlyList<TEntity>> FullTextSearchAsync<TEntity>(string searchTerm)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                var mapping = new TableMapping(
                    type: typeof(TEntity));

                // Makes each word a prefix match. Example: "  foo bar " trims to "foo bar",
                // becomes "foo* bar", then gets a trailing star to give "foo* bar*". "foo%"
                // becomes "foo*" and gets no extra star.
                var term = searchTerm.Trim()
                    .Replace("%", "*")
                    .Replace(" ", "* ");
                if (!term.EndsWith("*", StringComparison.OrdinalIgnoreCase))
                {
                    term += "*";
                }

                // The term is bound as a parameter. Rows are ordered by the matchinfo 'y' value,
                // descending.
                var query = $"SELECT * FROM {mapping.TableName} WHERE {mapping.TableName} MATCH ? ORDER BY matchinfo({mapping.TableName}, 'y') DESC;";

                return await connection.QueryAsync<TEntity>(query, term);
            }

            return [];
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing full text search query.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Returns true when sqlite-net reports at least one inserted row.
    /// </summary>
    public async Task<bool> InsertAsync<TEntity>(
        TEntity item)
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                return await connection.InsertAsync(
                    obj: item) > 0;
            }

            return false;
        }
        catch (SQLiteException sqliteEx) when (sqliteEx.Result == SQLite3.Result.Constraint)
        {
            return false;
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed inserting entity.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Unlike InsertAsync, this has no constraint filter, so every error is wrapped.
    /// </summary>
    public async Task<bool> InsertOrReplaceAsync<TEntity>(TEntity item)
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                return await connection.InsertOrReplaceAsync(
                    obj: item) > 0;
            }

            return false;
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed inserting entity.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Does not take the semaphore itself, because RunInTransactionAsync does. Taking it here too
    /// would block forever. If the connection is closed, the callback never runs and 0 is returned.
    /// </summary>
    public async Task<int> InsertOrReplaceAllAsync<TEntity>(IEnumerable<TEntity> items)
    {
        var count = 0;
        await ((IDatabaseConnection)this).RunInTransactionAsync((connection) =>
        {
            foreach (var item in items)
            {
                // Adds up the row counts reported per item. An exception stops the loop and
                // reaches the wrapping catch in RunInTransactionAsync, so no partial count is
                // returned.
                count += connection.InsertOrReplace(item);
            }
        });

        return count;
    }


    /// <summary>
    /// Deletes the rows matching the predicate and returns how many were removed, or 0 when closed.
    /// </summary>
    public async Task<int> DeleteAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
        where TEntity : new()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                return await connection.Table<TEntity>().DeleteAsync(
                    predExpr: filter);
            }

            return 0;
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed deleting entity.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// The action runs synchronously on the underlying connection inside a sqlite-net transaction
    /// while the semaphore is held. It must use only the wrapper it is given, not this class's
    /// async methods.
    /// </summary>
    public async Task RunInTransactionAsync(Action<IDatabaseTransaction> action)
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this.TryGetConnection(
                    connection: out var connection))
            {
                await connection.RunInTransactionAsync(
                    action: (syncConnection) =>
                    {
                        var wrapper = new SQLiteDatabaseTransaction(
                            connection: syncConnection);
                        action.Invoke(
                            obj: wrapper);
                    });
            }
        }
        catch (Exception ex)
        {
            throw new DatabaseConnectionException(
                message: "Failed executing transaction.",
                inner: ex);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Close errors are swallowed, and _closed is set in finally so it holds even then. A second
    /// call finds the field null and only sets the flag again.
    /// </summary>
    public async Task CloseAsync()
    {
        await this._semaphore.WaitAsync();

        try
        {
            if (this._existingConnection != null &&
               !this._closed)
            {
                var localConnection = this._existingConnection;
                // Clearing the field before awaiting the close means nothing is left holding a
                // connection that is being closed.
                this._existingConnection = null;

                try
                {
                    await localConnection.CloseAsync();
                }
                catch
                {
                    // Don't mind if we can't close, as we are discarding connection anyway 
                }
            }
        }
        finally
        {
            this._closed = true;
            this._semaphore.Release();
        }
    }

    /// <summary>
    /// Mutable builder handed to caller actions. Each method replaces Query with the refined query
    /// and returns itself so calls can be chained.
    /// </summary>
    private sealed class SQLiteDatabaseQuery<TEntity> : IDatabaseQuery<TEntity> where TEntity : new()
    {
        public AsyncTableQuery<TEntity> Query { get; private set; }

        public SQLiteDatabaseQuery(AsyncTableQuery<TEntity> query)
        {
            this.Query = query;
        }

        public IDatabaseQuery<TEntity> Where(Expression<Func<TEntity, bool>> condition)
        {
            this.Query = this.Query.Where(condition);
            return this;
        }

        public IDatabaseQuery<TEntity> OrderBy(Expression<Func<TEntity, object>> func, SortOrderDirection direction = SortOrderDirection.Ascending)
        {
            // Any direction other than Ascending sorts descending.
            this.Query = direction == SortOrderDirection.Ascending ? 
                this.Query.OrderBy<object>(func) : 
                this.Query.OrderByDescending<object>(func);
            return this;
        }

        public IDatabaseQuery<TEntity> Skip(int count)
        {
            this.Query = this.Query.Skip(count);
            return this;
        }

        public IDatabaseQuery<TEntity> Take(int count)
        {
            this.Query = this.Query.Take(count);
            return this;
        }
    }
}
