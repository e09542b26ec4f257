/*
 * Keeps the bodies and resources of one text content item in memory, backed by a storage folder
 * that supplies their files. Bodies are keyed by MIME type: setting a body replaces one with the
 * same type, and lookup compares types ignoring case. Both lists are created on first add, and
 * disposal clears them and then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
	internal class TextContentFolder : IEditingTextContentFolder
	{
		private static readonly ILogger Logger = LogManager.Get<TextContentFolder>();
		/// <summary>
		/// Shared empty lists are returned until something is added, so Bodies and Resources never
		/// return null.
		/// </summary>
		private static readonly IReadOnlyList<TextContentBody> EmptyBody = new TextContentBody[0];
		private static readonly IReadOnlyList<TextContentResource> EmptyResources = new TextContentResource[0];
		private readonly ICrossPlatformFolder _storageFolder;

		private List<TextContentBody> _bodyList;
		private List<TextContentResource> _resourceList;

		public IReadOnlyList<TextContentBody> Bodies => _bodyList ?? EmptyBody;
		public IReadOnlyList<TextContentResource> Resources => _resourceList ?? EmptyResources;

		public TextContentFolder(ICrossPlatformFolder storageFolder)
		{
			_storageFolder = storageFolder;
		}

		public ICrossPlatformFile GetFile(string filename, ContentType contentType = default(ContentType))
		{
			// Returns null when no storage folder was given.
			return _storageFolder?.GetFile(filename, contentType);
		}

		public bool TryGetBodyWithMimeType(string mimeType, out TextContentBody body)
		{
			// Bodies whose file has no valid MIME type are skipped, and the first match wins.
			body = Bodies.FirstOrDefault(bodyItem => bodyItem.File.ContentType.MimeTypeValid && bodyItem.File.ContentType.MimeType.Equals(mimeType, StringComparison.OrdinalIgnoreCase));
			return body != null;
		}

		public void SetBody(TextContentBody body)
		{
			// Ensure the list exists
			if (_bodyList == null)
			{
				_bodyList = new List<TextContentBody>();
			}

			// This match is ordinal and case-sensitive, unlike TryGetBodyWithMimeType, so
			// "text/HTML" and "text/html" end up as two separate bodies.
			var existingIndex = _bodyList.FindIndex(existingBody => string.Equals(existingBody.File.ContentType.MimeType, body.File.ContentType.MimeType));
			if (existingIndex >= 0)
			{
				_bodyList[existingIndex] = body;
			}
			else
			{
				_bodyList.Add(body);
			}
		}

		public void RemoveBody(TextContentBody body)
		{
			if (body == null || _bodyList == null)
			{
				return;
			}
			_bodyList.Remove(body);
		}

		public void AddResource(TextContentResource resource)
		{
			// Ensure the list exists
			if (_resourceList == null)
			{
				_resourceList = new List<TextContentResource>();
			}

			// Just add the resource
			_resourceList.Add(resource);
		}

		public async Task DisposeAsync()
		{
			// Free the internal lists
			_bodyList?.Clear();
			_resourceList?.Clear();

			// The existence check and delete share one try, so their failures are logged and
			// swallowed rather than thrown to the caller.
			try
			{
				// Try deleting the folder from the file system
				if (_storageFolder != null && await _storageFolder.ExistsAsync())
				{
					await _storageFolder.DeleteAsync();
				}
			}
			catch (Exception ex)
			{
				Logger.Error("Failed deleting the text content folder.", ex);
			}
		}
	}
}
