/*
 * Carries the outcome of a pick: the chosen files and the mode that produced them. SingleFile is
 * the first entry, or null when there is none; the single-file constructor defaults the mode to
 * All, the list constructor to PhotoFromGallery.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	public sealed class FilePickerResult
	{
		public ICrossPlatformFile SingleFile => Files.FirstOrDefault();

		public IEnumerable<ICrossPlatformFile> Files { get; }

		public FilePickMode FilePickMode { get; }

		public FilePickerResult(ICrossPlatformFile singleFile, FilePickMode filePickMode = FilePickMode.All)
		{
			Files = new List<ICrossPlatformFile>() { singleFile };
			FilePickMode = filePickMode;
		}

		public FilePickerResult(IEnumerable<ICrossPlatformFile> files, FilePickMode filePickMode = FilePickMode.PhotoFromGallery)
		{
			Files = files;
			FilePickMode = filePickMode;
		}
	}
}
