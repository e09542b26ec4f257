/*
 * Works out the local file for a document. A subclass picks the folder, and this base builds the
 * file name from the data object's fields, shortened to fit a suggested maximum path length when
 * the storage provider gives one. The name comes from the keyword with only ASCII letters and
 * digits kept, or else from the archive file name without its extension, or else "file". The file
 * type field supplies the extension.
 */
using System;
using System.Text.RegularExpressions;
using LorleRix.DomainEntity;
using VelreRa.Storage;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
	public abstract class DocumentStorageStrategyBase : IDocumentStorageStrategy
	{
		protected readonly IStorageProvider StorageProvider;

		protected DocumentStorageStrategyBase(IStorageProvider storageProvider)
		{
			StorageProvider = storageProvider;
		}

		protected abstract ICrossPlatformFolder GetFolder(IDataObject dataObject);

		public ICrossPlatformFile GetFile(IDataObject dataObject)
		{
			ICrossPlatformFolder folder = GetFolder(dataObject);
			// A null result means the provider gives no limit, so the name is never shortened.
			int? maxFilenameLength = CalculateMaxFilenameLength(folder);
			string filename = AssembleFilename(dataObject, maxFilenameLength);
			return folder.GetFile(filename);
		}

		public abstract System.Threading.Tasks.Task DeleteAsync(IDataObject dataObject);

		private int? CalculateMaxFilenameLength(ICrossPlatformFolder folder)
		{
			int? maxFilenameLength = StorageProvider.SuggestedMaxPathLengthForExternalApps;
			
			if (maxFilenameLength.HasValue)
			{
				string path = folder.Path;
				if (!path.EndsWith(StorageProvider.DirectorySeparator.ToString(), StringComparison.Ordinal))
				{
					// The separator is counted in the length so that the path of the final file,
					// folder plus separator plus name, stays within the limit.
					path = string.Format("{0}{1}", path, StorageProvider.DirectorySeparator);
				}
				// For example, a limit of 100 with a folder path of "/data/x", which becomes
				// "/data/x/" at 8 characters, leaves 92 characters for the file name.
				maxFilenameLength = maxFilenameLength.Value - path.Length;
			}

			return maxFilenameLength;
		}

		private string AssembleFilename(IDataObject dataObject, int? maxFileNameLength)
		{
			string filename = GetFilename(dataObject);
			string extension = GetExtension(dataObject);

			if (maxFileNameLength.HasValue && (filename.Length + extension.Length) > maxFileNameLength.Value)
			{
				// Only the base name is cut, so the extension stays whole. For example, with a
				// limit of 92, a 95-character name plus ".pdf" is cut to 88 characters plus
				// ".pdf", which is 92 in all.
				filename = filename.Substring(0, maxFileNameLength.Value - extension.Length);
			}

			return filename + extension;
		}

		private string GetFilename(IDataObject dataObject)
		{
			string keyword = dataObject.GetField<string>(FieldNames.Keyword);
			string archiveFile = dataObject.GetField<string>(FieldNames.Document.ArchiveFile);
			string validKeyword = ReplaceInvalidDocumentFileSystemChars(keyword);
			// For example, a keyword of "Q3 report!" becomes "Q3report". A keyword made only of
			// other characters becomes empty and falls through to the archive file name, which is
			// not filtered.
			if (!string.IsNullOrEmpty(validKeyword))
			{
				return validKeyword;
			}

			if (string.IsNullOrEmpty(archiveFile))
			{
				return "file";
			}

			return System.IO.Path.GetFileNameWithoutExtension(archiveFile);
		}

		private string GetExtension(IDataObject dataObject)
		{
			string documentType = dataObject.GetField<string>(FieldNames.Document.FileType);

			// A file type that is null, empty or whitespace gives no extension at all, not a lone
			// dot.
			if (!string.IsNullOrWhiteSpace(documentType))
			{
				return "." + documentType;
			}

			return string.Empty;
		}

		private static string ReplaceInvalidDocumentFileSystemChars(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				return filename;
			}

			// MoblileApp supports only A-Z, a-z, 0-9 char in filename
			return Regex.Replace(filename, "[^a-zA-Z0-9]", string.Empty);
		}       
     }
}
