/*
 * Keeps per-file metadata as a JSON object in a sidecar file beside each file and exposes the etag
 * entry of that object. Each public method works through the private key helpers, which find the
 * sidecar with GetMetadataFile and read or write it with LoadMetadataAsync and SaveMetadataAsync.
 * Setting a key reads the whole object, replaces one entry and writes it all back, so other keys
 * are kept. Failures are logged and swallowed: reads give null, and writes and clears just stop.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using VelreRa.Logging;
using VelreRa.Storage;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Storage.Files
{
    public static class StorageFileMetadataExtensions
    {
        private static readonly ILogger Logger = LogManager.Get("StorageFileMetadataExtensions");
        private const string METADATA_ETAG = "etag";

        public static async Task<string> GetEtagAsync(this ICrossPlatformFile file)
        {
            var result = await GetMetadataByKeyAsync(file, METADATA_ETAG);

            // A missing key, a failed read or a stored value that is not a string, such as a
            // number, all come out as null here.
            return result as string;
        }

        public static async Task SetEtagAsync(this ICrossPlatformFile file, string etag)
        {
            await SetMetadataByKeyAsync(file, METADATA_ETAG, etag);
        }

        public static async Task ClearMetadataAsync(this ICrossPlatformFile file)
        {
            if (null == file)
            {
                return;
            }

            try
            {
                // Only the sidecar is deleted. The data file itself is left alone.
                await GetMetadataFile(file).DeleteAsync();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to clear metadata file for {file.Name}", ex);
            }
        }

        private static async Task<object> GetMetadataByKeyAsync(ICrossPlatformFile file, string key)
        {
            if (null == file)
            {
                return null;
            }

            try
            {
                var obj = await LoadMetadataAsync(GetMetadataFile(file));

                // The indexer gives null for an absent key. A nested object or array fails the
                // JValue cast. Both cases return null.
                return (obj[key] as JValue)?.Value;
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to read metadata file for {file.Name}", ex);

                return null;
            }
        }

        private static async Task SetMetadataByKeyAsync(ICrossPlatformFile file, string key, object value)
        {
            if (null == file)
            {
                return;
            }

            var metadataFile = GetMetadataFile(file);

            JObject metadata;

            try
            {
                metadata = await LoadMetadataAsync(metadataFile);
            }
            catch (Exception ex)
            {
                // If the sidecar exists but cannot be read, for example because its JSON is
                // malformed, the save below overwrites it and any other keys in it are lost.
                metadata = new JObject();
                Logger.Error("Failed to read existing metadata file for " + file.Name, ex);
            }

            try
            {
                // A null value is stored as a JSON null, so the key stays in the object.
                metadata[key] = new JValue(value);
                await SaveMetadataAsync(metadataFile, metadata);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to save metadata file for {file.Name}", ex);
            }
        }

        private static ICrossPlatformFile GetMetadataFile(ICrossPlatformFile file)
        {
            // For example, "report.pdf" maps to "report.pdf.metadata" in the same folder.
            return file.Folder.GetFile(file.Name + ".metadata", new ContentType("application/json"));
        }

        private static async Task<JObject> LoadMetadataAsync(ICrossPlatformFile metadataFile)
        {
            if (!await metadataFile.ExistsAsync())
            {
                // A missing sidecar counts as empty, so the first set creates it.
                return new JObject();
            }

            using (var stream = await metadataFile.ReadStreamAsync())
            {
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        return await JObject.LoadAsync(reader);
                    }
                }
            }
        }

        private static async Task SaveMetadataAsync(ICrossPlatformFile metadataFile, JObject metadata)
        {
            using (var stream = await metadataFile.GetWritableStreamAsync())
            {
                using (var sw = new StreamWriter(stream, Encoding.UTF8))
                {
                    // The writers are disposed innermost first, so buffered JSON is flushed before
                    // the stream closes.
                    using (var writer = new JsonTextWriter(sw))
                    {
                        await metadata.WriteToAsync(writer);
                    }
                }
            }
        }
    }
}
