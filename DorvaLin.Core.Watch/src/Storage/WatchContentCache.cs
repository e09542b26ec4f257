/*
 * Keeps watch pages, images and the links between them in a SQLite database that is opened lazily
 * and shared by every method through GetConnectionAsync. Pages are stored serialized and images as
 * given, each stamped with a UTC time that the required-content queries compare against a caller's
 * timestamp. Image-to-page and page-to-page reference rows record what each page uses. A flagged
 * column on all four tables supports mark-and-sweep clean-up: FlagContentAsync marks everything,
 * UnflagPageAsync and UnflagReferencedContentAsync clear the marks on reachable rows, and
 * RemoveFlaggedContentAsync deletes whatever is still marked.
 */
using System.Linq.Expressions;
using VelreRa.Extensions;
using VelreRa.Storage;
using VelreRa.Util;
using SQLite;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Watch.Content;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.Watch.Storage
{
	public class WatchContentCache : IWatchContentCache
	{
		/// <summary>
		/// Caps how many passes UnflagReferencesAsync makes along navigation links, so content
		/// reached only through longer chains of links keeps its flag.
		/// </summary>
		private const int MAX_REFERENCE_DEPTH = 5;
		private const string WATCH_DATABASE = "watch.db";

		private readonly IStorageItemRepository _storageItemRepository;
		private readonly IWatchContentSerializer _serializer;
		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		/// <summary>
		/// Defers OpenDatabaseAsync until the first GetConnectionAsync call instead of opening the
		/// file in the constructor.
		/// </summary>
		private readonly SessionAwareAsyncLazy<SQLiteAsyncConnection> _lazyConnection;

		#region Constructors

		public WatchContentCache(IStorageItemRepository storageItemRepository, IWatchContentSerializer serializer,
			IDateTimeInfoProvider dateTimeInfoProvider, ISessionAwareCacheManager sessionAwareCacheManager)
		{
			_storageItemRepository = storageItemRepository;
			_serializer = serializer;
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_lazyConnection = new SessionAwareAsyncLazy<SQLiteAsyncConnection>(sessionAwareCacheManager, async () => await OpenDatabaseAsync());
		}

		#endregion

		#region Database

		/// <summary>
		/// Creates the watch folder before SQLite opens or creates the file, then creates the four
		/// tables so every later query finds them. The second constructor argument stores DateTime
		/// values as ticks, which the tick comparisons in the required-content queries rely on.
		/// </summary>
		private async Task<SQLiteAsyncConnection> OpenDatabaseAsync()
		{
			var file = _storageItemRepository.WatchFolder.GetFile(WATCH_DATABASE);
			await file.Folder.EnsureExistsAsync();

			var connection = new SQLiteAsyncConnection(file.Path, true);

			await connection.CreateTableAsync<WatchPageCacheEntry>();
			await connection.CreateTableAsync<WatchImageCacheEntry>();
			await connection.CreateTableAsync<WatchImagePageReference>();
			await connection.CreateTableAsync<WatchPageNavigationReference>();

			return connection;
		}

		private async Task<SQLiteAsyncConnection> GetConnectionAsync() => await _lazyConnection.GetValueAsync();

		#endregion

		#region Content

		/// <summary>
		/// Replaces any earlier entry with the same page id. The timestamp is taken in UTC so that
		/// it lines up with the UTC ticks used by GetRequiredPagesAsync.
		/// </summary>
		public async Task StorePageAsync(WatchPage page)
		{
			var connection = await GetConnectionAsync();

			await connection.InsertOrReplaceAsync(new WatchPageCacheEntry
			{
				PageId = page.Id,
				Page = _serializer.SerializeWatchPage(page),
				Timestamp = _dateTimeInfoProvider.Now.ToUniversalTime()
			});
		}

		/// <summary>
		/// Returns null when no row has the id, or when the row's serialized page is null or empty.
		/// </summary>
		public async Task<WatchPage> GetPageAsync(string pageId)
		{
			var connection = await GetConnectionAsync();

			var page = await connection.FindAsync<WatchPageCacheEntry>(entry => entry.PageId == pageId);

			return DeserializeWatchPage(page?.Page);
		}

		/// <summary>
		/// Marks a page as kept, together with its image references and its outgoing navigation
		/// references, which then seed the propagation in UnflagReferencedContentAsync.
		/// </summary>
		public async Task UnflagPageAsync(string pageId)
		{
			var connection = await GetConnectionAsync();

			var sql = @"UPDATE WatchPageCache SET flagged = ? WHERE pageid = ?;";
			var sqlImages = "UPDATE ImagePageReference SET flagged = ? WHERE pageid = ?;";
			var sqlNavigation = "UPDATE PageNavigationReference SET flagged = ? WHERE sourceid = ?;";

			await connection.ExecuteAsync(sql, false, pageId);
			await connection.ExecuteAsync(sqlImages, false, pageId);
			await connection.ExecuteAsync(sqlNavigation, false, pageId);
		}

		/// <summary>
		/// Returns unflagged pages that the caller lacks or holds in an older form: those stored
		/// after the timestamp, or whose id is not in pageIds. One ? placeholder is built per id so
		/// the ids are bound as parameters; for ids {a, b} the clause reads NOT IN (?, ?).
		/// </summary>
		public async Task<IEnumerable<WatchPage>> GetRequiredPagesAsync(IEnumerable<string> pageIds, DateTime? timestamp)
		{
			var connection = await GetConnectionAsync();

			var array = pageIds as string[] ?? pageIds.ToArray();

			var ids = string.Join(", ", array.Select(id => "?"));

			var sql = "SELECT * FROM WatchPageCache WHERE flagged = ? AND (timestamp > ? OR pageid NOT IN (" + ids + "));";

			// Argument order must match the placeholders: flag, then timestamp, then the ids. A
			// null timestamp becomes -1 ticks, so every stored page counts as newer and all
			// unflagged pages are returned.
			var args = new List<object> { false, timestamp == null ? -1 : timestamp.Value.ToUniversalTime().Ticks };
			args.AddRange(array);

			// Rows whose page text is null or empty deserialize to null and are dropped.
			var pages = (await connection.QueryAsync<WatchPageCacheEntry>(sql, args.ToArray()))
				.Select(entry => DeserializeWatchPage(entry?.Page))
				.Where(page => page != null);

			return pages;
		}

		/// <summary>
		/// Returns the ids the caller must discard or fetch again: each given id that has no
		/// unflagged row, plus every flagged page id in the cache. Example: given {a, b, c}, where
		/// a is unflagged, b and d are flagged and c is absent, the required set is {a}. Except
		/// then gives {b, c}, and Union with {b, d} gives {b, c, d}; both operators also drop
		/// duplicates.
		/// </summary>
		public async Task<IEnumerable<string>> GetFlaggedPageIdsAsync(IEnumerable<string> pageIds)
		{
			var connection = await GetConnectionAsync();

			var array = pageIds as string[] ?? pageIds.ToArray();

			var ids = string.Join(", ", array.Select(id => "?"));

			var selectFlagged = "SELECT pageid FROM WatchPageCache WHERE flagged = ?;";
			var selectRequired = "SELECT pageid FROM WatchPageCache WHERE flagged = ? AND pageid IN (" + ids + ");";

			var requiredArgs = new List<object> { false };
			requiredArgs.AddRange(array);

			var flaggedPageIds = (await connection.QueryAsync<WatchPageCacheEntry>(selectFlagged, true)).Select(page => page.PageId);
			var requiredPageIds = (await connection.QueryAsync<WatchPageCacheEntry>(selectRequired, requiredArgs.ToArray())).Select(page => page.PageId);

			return array.Except(requiredPageIds).Union(flaggedPageIds);
		}

		#endregion

		#region Images

		public async Task StoreImageAsync(WatchImage image)
		{
			var connection = await GetConnectionAsync();

			await connection.InsertOrReplaceAsync(new WatchImageCacheEntry
			{
				ImageId = image.Id,
				Hash = image.Hash,
				Image = image.Image,
				Timestamp = _dateTimeInfoProvider.Now.ToUniversalTime()
			});
		}

		public async Task<WatchImage> GetImageAsync(string imageId)
		{
			var connection = await GetConnectionAsync();

			var entry = await connection.FindAsync<WatchImageCacheEntry>(e => e.ImageId == imageId);

			return entry == null ? null : new WatchImage(entry.ImageId, entry.Hash, entry.Image);
		}

		/// <summary>
		/// Applies the same selection as GetRequiredPagesAsync to images, and a null timestamp
		/// likewise returns every unflagged image.
		/// </summary>
		public async Task<IEnumerable<WatchImage>> GetRequiredImagesAsync(IEnumerable<string> imageIds, DateTime? timestamp)
		{
			var connection = await GetConnectionAsync();

			var array = imageIds as string[] ?? imageIds.ToArray();

			var ids = string.Join(", ", array.Select(id => "?"));

			var sql = "SELECT * FROM WatchImageCache WHERE flagged = ? AND (timestamp > ? OR imageid NOT IN (" + ids + "));";

			var args = new List<object> { false, timestamp == null ? -1 : timestamp.Value.ToUniversalTime().Ticks };
			args.AddRange(array);

			var images = (await connection.QueryAsync<WatchImageCacheEntry>(sql, args.ToArray()))
				.Select(entry => new WatchImage(entry.ImageId, entry.Hash, entry.Image));

			return images;
		}

		/// <summary>
		/// Image counterpart of GetFlaggedPageIdsAsync: it returns given ids with no unflagged
		/// image row, plus all flagged image ids.
		/// </summary>
		public async Task<IEnumerable<string>> GetFlaggedImageIdsAsync(IEnumerable<string> imageIds)
		{
			var connection = await GetConnectionAsync();

			var array = imageIds as string[] ?? imageIds.ToArray();

			var ids = string.Join(", ", array.Select(id => "?"));

			var selectFlagged = "SELECT imageid FROM WatchImageCache WHERE flagged = ?;";
			var selectRequired = "SELECT imageid FROM WatchImageCache WHERE flagged = ? AND imageid IN (" + ids + ");";

			var requiredArgs = new List<object> { false };
			requiredArgs.AddRange(array);

			var flaggedPageIds = (await connection.QueryAsync<WatchImageCacheEntry>(selectFlagged, true)).Select(page => page.ImageId);
			var requiredPageIds = (await connection.QueryAsync<WatchImageCacheEntry>(selectRequired, requiredArgs.ToArray())).Select(page => page.ImageId);

			return array.Except(requiredPageIds).Union(flaggedPageIds);
		}

		/// <summary>
		/// The Id joins both ids with a colon, so storing the same pair again replaces the earlier
		/// row and resets its flag to false.
		/// </summary>
		public async Task AddImageReferenceAsync(string pageId, string imageId)
		{
			var connection = await GetConnectionAsync();

			var reference = new WatchImagePageReference
			{
				Id = pageId + ":" + imageId,
				ImageId = imageId,
				PageId = pageId,
				Flagged = false
			};

			await connection.InsertOrReplaceAsync(reference);
		}

		#endregion

		#region Page References

		/// <summary>
		/// Deletes only this page's image references; the images themselves remain until a sweep
		/// removes them.
		/// </summary>
		public async Task RemoveImageReferencesAsync(string pageId)
		{
			var connection = await GetConnectionAsync();

			await connection.ExecuteAsync("DELETE FROM ImagePageReference WHERE pageid = ?;", pageId);
		}

		/// <summary>
		/// The Id is built as source:target, so adding the same link again replaces the row and
		/// clears its flag.
		/// </summary>
		public async Task AddPageReferenceAsync(string sourcePageId, string targetPageId)
		{
			var connection = await GetConnectionAsync();

			var reference = new WatchPageNavigationReference
			{
				Id = sourcePageId + ":" + targetPageId,
				SourcePageId = sourcePageId,
				TargetPageId = targetPageId,
				Flagged = false
			};

			await connection.InsertOrReplaceAsync(reference);
		}

		/// <summary>
		/// Deletes only links whose source is this page; links from other pages that point at it
		/// remain.
		/// </summary>
		public async Task RemovePageReferencesAsync(string pageId)
		{
			var connection = await GetConnectionAsync();

			await connection.ExecuteAsync("DELETE FROM PageNavigationReference WHERE sourceid = ?;", pageId);
		}

		#endregion

		#region Flag

		/// <summary>
		/// References are unflagged first so that the page and image updates see the final set of
		/// unflagged links.
		/// </summary>
		public async Task UnflagReferencedContentAsync()
		{
			var connection = await GetConnectionAsync();

			await UnflagReferencesAsync(connection);
			await UnflagReferencedPagesAsync(connection);
			await UnflagReferencedImagesAsync(connection);
		}

		/// <summary>
		/// Each pass unflags the links that leave any page an unflagged link points to, then
		/// unflags the image references of those pages, so kept content spreads one link deeper per
		/// pass. The loop stops when a pass unflags no links, or after MAX_REFERENCE_DEPTH passes:
		/// loopCount is incremented before the test, so passes 1 to 4 may continue and the fifth
		/// always ends it.
		/// </summary>
		private async Task UnflagReferencesAsync(SQLiteAsyncConnection connection)
		{
			var updateCount = 0;
			var loopCount = 0;

			const string selectReferencedPages = "SELECT DISTINCT targetid FROM PageNavigationReference WHERE flagged = ?";
			var updatePages = "UPDATE PageNavigationReference SET flagged = ? WHERE flagged = ? AND sourceid IN (" + selectReferencedPages + ");";
			var updateImages = "UPDATE ImagePageReference SET flagged = ? WHERE pageid IN (" + selectReferencedPages + ")";

			do
			{
				// Arguments bind in order: set to false, touch only rows currently true, and
				// select targets from links flagged false. The returned row count drives the loop.
				updateCount = await connection.ExecuteAsync(updatePages, false, true, false);

				// Runs even when no link changed in this pass, so the images of pages reached in
				// this pass are still kept.
				await connection.ExecuteAsync(updateImages, false, false);

			} while (updateCount > 0 && ++loopCount < MAX_REFERENCE_DEPTH);
		}

		/// <summary>
		/// Keeps every page that some unflagged link points at; pages unflagged directly by
		/// UnflagPageAsync are already false.
		/// </summary>
		private async Task UnflagReferencedPagesAsync(SQLiteAsyncConnection connection)
		{
			const string selectPages = "SELECT DISTINCT targetid FROM PageNavigationReference WHERE flagged = ?";
			var sqlUpdatePages = "UPDATE WatchPageCache SET flagged = ? WHERE pageid IN (" + selectPages + ");";

			await connection.ExecuteAsync(sqlUpdatePages, false, false);
		}

		/// <summary>
		/// Keeps every image named by an unflagged image reference, whether that reference was
		/// cleared directly or by propagation.
		/// </summary>
		private async Task UnflagReferencedImagesAsync(SQLiteAsyncConnection connection)
		{
			const string selectImages = "SELECT DISTINCT imageid FROM ImagePageReference WHERE flagged = ?";
			var sqlUpdateImages = "UPDATE WatchImageCache SET flagged = ? WHERE imageid IN (" + selectImages + ");";

			await connection.ExecuteAsync(sqlUpdateImages, false, false);
		}

		#endregion

		#region Clean up

		/// <summary>
		/// Removes all rows from all four tables regardless of their flags.
		/// </summary>
		public async Task ClearAsync()
		{
			var connection = await GetConnectionAsync();

			await connection.DeleteAllAsync<WatchPageCacheEntry>();
			await connection.DeleteAllAsync<WatchImageCacheEntry>();
			await connection.DeleteAllAsync<WatchImagePageReference>();
			await connection.DeleteAllAsync<WatchPageNavigationReference>();
		}

		/// <summary>
		/// Marks every row in all four tables; a row survives the next RemoveFlaggedContentAsync
		/// only if an unflag step clears its mark first.
		/// </summary>
		public async Task FlagContentAsync()
		{
			var connection = await GetConnectionAsync();

			await connection.ExecuteAsync("UPDATE WatchPageCache SET flagged = ?;", true);
			await connection.ExecuteAsync("UPDATE WatchImageCache SET flagged = ?;", true);
			await connection.ExecuteAsync("UPDATE ImagePageReference SET flagged = ?;", true);
			await connection.ExecuteAsync("UPDATE PageNavigationReference SET flagged = ?;", true);
		}

		/// <summary>
		/// Deletes every row still marked in each table.
		/// </summary>
		public async Task RemoveFlaggedContentAsync()
		{
			var connection = await GetConnectionAsync();

			await connection.ExecuteAsync("DELETE FROM WatchPageCache WHERE flagged = ?;", true);
			await connection.ExecuteAsync("DELETE FROM WatchImageCache WHERE flagged = ?;", true);
			await connection.ExecuteAsync("DELETE FROM ImagePageReference WHERE flagged = ?;", true);
			await connection.ExecuteAsync("DELETE FROM PageNavigationReference WHERE flagged = ?;", true);
		}

		#endregion


		#region Utils

		/// <summary>
		/// Treats null and empty text alike as no page, so the serializer is only ever called with
		/// content.
		/// </summary>
		private WatchPage DeserializeWatchPage(string page)
		{
			if (string.IsNullOrEmpty(page))
				return null;

			return _serializer.DeserializeWatchPage(page);
		}

		/// <summary>
		/// Accepts a null entry and returns null for it.
		/// </summary>
		private WatchPage DeserializeWatchPage(WatchPageCacheEntry entry)
		{
			return DeserializeWatchPage(entry?.Page);
		}

		#endregion
	}
}
