/*
 * Holds one storage file that serves as a body of text content.
 */
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
	public class TextContentBody
	{
		public ICrossPlatformFile File { get; }

		public TextContentBody(ICrossPlatformFile file)
		{
			File = file;
		}
	}
}
