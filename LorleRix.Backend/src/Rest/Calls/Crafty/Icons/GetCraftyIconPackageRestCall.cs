/*
 * Builds one POST request that asks the server for a batch of icons and records, for each accepted
 * icon, the relative file path it maps to. The constructor turns each CraftyIconReference into a
 * JSON object in PostBody and stores a matching path in _fileMap. References with an unrecognized
 * Type are skipped and appear in neither. When the response arrives, DeserializeAsync hands the
 * response stream and that map to CraftyIconPackage, so the map filled here is what links returned
 * data to file names.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Icons;

namespace LorleRix.Backend.Rest.Calls.Crafty.Icons
{
    [RestPath("apps/icon")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    public class GetCraftyIconPackageRestCall : XrmRestCall<CraftyIconPackage>
    {
        /// <summary>
        /// Post body of request containing the requested icons.
        /// </summary>
        public JArray PostBody { get; } = new JArray();

        public GetCraftyIconPackageRestCall(IEnumerable<CraftyIconReference> iconReferences)
        {
            // iconReferences is enumerated exactly once; because foreach is used, a null sequence
            // throws instead of producing an empty body.
            foreach (var iconReference in iconReferences)
            {
                var body = new JObject
                {
                    ["type"] = iconReference.Type,
                    ["w"] = iconReference.Width,
                    ["h"] = iconReference.Height
                };

                // Every path ends in a size suffix; for example, Width 48 and Height 48 give
                // "_48x48.png".
                var extension = $"_{iconReference.Width}x{iconReference.Height}.png";
                string fileName;

                // Each case adds its type-specific keys to body and picks a folder-style path; for
                // example, type "icon" with Param1 "a1" and Param2 "star" at 32x32 maps to
                // "icon/a1/star_32x32.png".
                switch (iconReference.Type)
                {
                    case "app":
                        body["appId"] = iconReference.Param1;
                        fileName = $"app/{iconReference.Param1}{extension}";
                        break;
                    case "icon":
                        body["appId"] = iconReference.Param1;
                        body["icon"] = iconReference.Param2;
                        fileName = $"icon/{iconReference.Param1}/{iconReference.Param2}{extension}";
                        break;
                    case "field":
                        body["appId"] = iconReference.Param1;
                        body["icon"] = iconReference.Param2;
                        fileName = $"field/{iconReference.Param1}/{iconReference.Param2}{extension}";
                        break;
                    // The object type and subtype are upper-cased invariantly, so the request keys
                    // and the file name agree whatever casing the caller used; without Param2 the
                    // path has no subtype part.
                    case "dataobject":
                    {
                        var objectType = iconReference.Param1?.ToUpperInvariant();
                        body["objectType"] = objectType;
                        if (!string.IsNullOrEmpty(iconReference.Param2))
                        {
                            var subType = iconReference.Param2.ToUpperInvariant();
                                body["subType"] = subType;
                            fileName = $"dataobject/{objectType}_{subType}{extension}";
                        }
                        else
                        {
                            fileName = $"dataobject/{objectType}{extension}";
                        }
                        break;
                    }
                    case "view":
                    {
                        var objectType = iconReference.Param1?.ToUpperInvariant();
                        body["objectType"] = objectType;
                        fileName = $"view/{objectType}{extension}";
                        break;
                    }
                    case "linkwith":
                    {
                        var objectType = iconReference.Param1?.ToUpperInvariant();
                        body["objectType"] = objectType;
                        fileName = $"linkwith/{objectType}{extension}";
                        break;
                    }
                    // "file" is posted as a dataobject icon of object type "fileType" by
                    // overwriting the "type" key set above; for example, Param1 "pdf" at 16x16
                    // maps to "dataobject/fileType_PDF_16x16.png".
                    case "file":
                    {
                        var subType = iconReference.Param1?.ToUpperInvariant();
                        body["type"] = "dataobject";
                        body["objectType"] = "fileType";
                        body["subType"] = subType;
                        fileName = $"dataobject/fileType_{subType}{extension}";
                        break;
                    }
                    // continue skips the rest of the loop body, so an unknown type adds no JSON
                    // entry and no file-map entry.
                    default:
                        continue;
                }

                // Indexer assignment makes a duplicate reference overwrite its earlier path rather
                // than throw, while its body is still added to PostBody again.
                _fileMap[iconReference] = fileName;

                PostBody.Add(body);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this dictionary already exists
        /// when the constructor fills it, even though it is declared after the constructor.
        /// </summary>
        private readonly Dictionary<CraftyIconReference, string> _fileMap = new Dictionary<CraftyIconReference, string>();
        /// <summary>
        /// There is no JSON parsing here; the response stream goes straight to CraftyIconPackage
        /// with the file map, and the result is wrapped in an already-completed task.
        /// </summary>
        protected override Task<CraftyIconPackage> DeserializeAsync(Stream stream)
        {
            return Task.FromResult(new CraftyIconPackage(stream, _fileMap));
        }
    }
}
