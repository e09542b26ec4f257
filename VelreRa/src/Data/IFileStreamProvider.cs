using System.Threading.Tasks;

namespace VelreRa.Data
{
	/// <summary>
	/// File-backed stream source that also reports size and whether the content is an image.
	/// </summary>
	public interface IFileStreamProvider : IStreamProviderWithMimeType
	{
		/// <summary>
		/// The file extension, without the dot (example: "png").
		/// </summary>
		string Extension { get; }
		Task<long> GetSizeAsync();
		bool ContainsImage { get; }
	}
}
