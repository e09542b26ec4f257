/*
 * Request building and answer reading share one instance: CreateHttpRequest turns the call's
 * attributes and current property values into an HttpRequest, and CreateResponseAsync of the
 * generic subclass turns the server's HttpResponse into the call's response object. The URL is
 * assembled first (query, then path), then method, authentication, headers, If-None-Match and, for
 * POST and PUT only, the body. Every placeholder and property lookup goes through FindProperty, so
 * all values are read at the moment of building. The static serializer, encoding and regexes are
 * shared by all calls and both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelreRa.Attributes;
using VelreRa.Http;

namespace VelreRa.Rest
{
    /// <summary>
    /// Builds the HttpRequest of a call from its attributes: path, method, headers, query
    /// parameters and flags, and the body. "{Name}" placeholders in the attribute values are filled
    /// from the call's properties (of any visibility, on the call or its bases).
    /// </summary>
    public abstract class RestCallBase
    {
        /// <summary>
        /// Default settings, used both to serialize request bodies and to deserialize answers.
        /// </summary>
        protected static readonly JsonSerializer JsonSerializer = JsonSerializer.Create(new JsonSerializerSettings());

        /// <summary>
        /// UTF-8 without a byte order mark.
        /// </summary>
        protected static readonly Encoding JsonEncoding = new UTF8Encoding(false);

        /// <summary>
        /// \w+ covers letters, digits and underscore only, so "{Object-Type}" is not a placeholder
        /// and stays as written.
        /// </summary>
        private static readonly Regex PlaceholderRegex = new Regex(@"\{(\w+)\}", RegexOptions.CultureInvariant);
        private static readonly Regex RepeatedSlashesRegex = new Regex("/{2,}", RegexOptions.CultureInvariant);

        public HttpRequest CreateHttpRequest()
        {
            return CreateRequest();
        }

        /// <summary>
        /// Properties used by placeholders, flags and the body must be set before this runs; later
        /// changes do not reach the built request.
        /// </summary>
        protected virtual HttpRequest CreateRequest()
        {
            var type = GetType();
            // The method attribute is single-use and inherited, so a derived class's attribute
            // replaces its base's; with none, Method is GET and EntityPropertyName is treated as
            // null.
            var methodAttribute = type.GetCustomAttributes<HttpMethodAttribute>(true).FirstOrDefault();

            var httpRequest = new HttpRequest(AssembleRelativeUrl())
            {
                Method = methodAttribute?.Method ?? HttpMethod.Get,
                UseAuthentication = !type.GetCustomAttributes<NoAuthenticationAttribute>(true).Any()
            };

            foreach (var headerAttribute in type.GetCustomAttributes<HttpHeaderAttribute>(true))
            {
                // The first one found, the most derived, wins for a name.
                if (!httpRequest.Headers.ContainsKey(headerAttribute.Name))
                {
                    httpRequest.Headers[headerAttribute.Name] = Substitute(headerAttribute.Value);
                }
            }

            // A null or empty tag sends no If-None-Match header.
            if (this is IETagRestCall eTagRestCall && !string.IsNullOrEmpty(eTagRestCall.IfNoneMatchEtag))
            {
                // Tags are kept without quotes; the header needs them.
                httpRequest.Headers["If-None-Match"] = "\"" + eTagRestCall.IfNoneMatchEtag + "\"";
            }

            // GET and DELETE never get a body, even if a property would be available.
            if (httpRequest.Method == HttpMethod.Post || httpRequest.Method == HttpMethod.Put)
            {
                httpRequest.EntityStream = AssembleRequestEntity(methodAttribute?.EntityPropertyName);
            }

            return httpRequest;
        }

        /// <summary>
        /// The RestPath with its placeholders filled; overrides put a prefix in front.
        /// </summary>
        protected virtual string AssemblePath()
        {
            var restPath = GetType().GetCustomAttributes<RestPathAttribute>(true).FirstOrDefault();
            return Substitute(restPath?.Value?.Trim()) ?? string.Empty;
        }

        /// <summary>
        /// Repeated slashes become one and a leading slash goes, so "v6.0//type/x" gives
        /// "v6.0/type/x".
        /// </summary>
        protected static string UseSlashesProperly(string path)
        {
            // A null path gives an empty string rather than an exception.
            return RepeatedSlashesRegex.Replace(path ?? string.Empty, "/").TrimStart('/');
        }

        protected Task<T> DeSerializeAsync<T>(Stream stream)
        {
            // Deserialization runs on the thread pool; the caller awaits the parsed entity.
            return Task.Run(() => Deserialize<T>(stream));
        }

        private static T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader also closes the stream it reads, so the answer's content
            // is consumed and closed here.
            using (var textReader = new StreamReader(stream, JsonEncoding))
            using (var jsonReader = new JsonTextReader(textReader))
            {
                return JsonSerializer.Deserialize<T>(jsonReader);
            }
        }

        private string AssembleRelativeUrl()
        {
            var query = AssembleQuery();
            var path = AssemblePath();
            // With path "type/x" and query "fields=NAME" this gives "type/x?fields=NAME"; an empty
            // query adds no "?". The slashes are not normalised here, overrides of AssemblePath
            // must do it.
            return query.Length == 0 ? path : path + "?" + query;
        }

        private string AssembleQuery()
        {
            var type = GetType();
            var parts = new List<string>();

            foreach (var parameterAttribute in type.GetCustomAttributes<QueryParameterAttribute>(true))
            {
                if (parameterAttribute.Value == null)
                {
                    // A value-less parameter is added bare and unescaped, e.g. "?count".
                    parts.Add(parameterAttribute.Name);
                    continue;
                }

                // A parameter whose value comes out empty is left out.
                var value = Substitute(parameterAttribute.Value);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Only the value is escaped: a value "a b" gives "name=a%20b", while the name
                    // goes in as written.
                    parts.Add(parameterAttribute.Name + "=" + Uri.EscapeDataString(value));
                }
            }

            foreach (var flagAttribute in type.GetCustomAttributes<QueryFlagAttribute>(true))
            {
                // A named property must exist or GetPropertyValue throws; only a boxed bool true
                // passes, so a string "true" or a non-zero number does not send the flag.
                if (string.IsNullOrEmpty(flagAttribute.PropertyName)
                    || true.Equals(GetPropertyValue(flagAttribute.PropertyName)))
                {
                    parts.Add(flagAttribute.Name);
                }
            }

            return string.Join("&", parts);
        }

        private Stream AssembleRequestEntity(string entityPropertyName)
        {
            // Without a property name, or with a null value, the body is an empty stream.
            var entity = entityPropertyName == null ? null : GetPropertyValue(entityPropertyName);

            if (entity == null)
            {
                return Stream.Null;
            }

            if (entity is Stream stream)
            {
                // A stream is handed over as it is, from its current position.
                return stream;
            }

            if (GetType().GetCustomAttributes<IgnoreSerializeToStreamAttribute>(true).Any())
            {
                // The text is encoded as UTF-8 without a byte order mark.
                return new MemoryStream(JsonEncoding.GetBytes(entity.ToString()));
            }

            var memoryStream = new MemoryStream();
            // leaveOpen lets disposing the writers flush the JSON without closing the memory
            // stream.
            using (var textWriter = new StreamWriter(memoryStream, JsonEncoding, 1024, leaveOpen: true))
            using (var jsonWriter = new JsonTextWriter(textWriter))
            {
                JsonSerializer.Serialize(jsonWriter, entity);
            }

            // Rewinding is needed because writing left the position at the end; otherwise the
            // executor would send nothing.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        /// <summary>
        /// Fills each "{Name}" with the value of the call's property Name; a null value leaves
        /// nothing, an unknown name stays as written.
        /// </summary>
        internal string Substitute(string value)
        {
            if (value == null)
            {
                return null;
            }

            return PlaceholderRegex.Replace(value, match =>
            {
                var property = FindProperty(match.Groups[1].Value);
                // With Gguid null, "type/{Gguid}" gives "type/"; with no property Foo, "{Foo}"
                // stays "{Foo}".
                return property == null ? match.Value : property.GetValue(this)?.ToString() ?? string.Empty;
            });
        }

        private object GetPropertyValue(string name)
        {
            var property = FindProperty(name);
            if (property == null)
            {
                // Unlike Substitute, a missing property here is an error, naming the call type and
                // the property.
                throw new InvalidOperationException($"{GetType().Name} has no property {name}");
            }

            return property.GetValue(this);
        }

        private PropertyInfo FindProperty(string name)
        {
            // The walk goes from the most derived type upward with DeclaredOnly, so a property
            // declared lower hides a same-named one in a base; indexers are skipped.
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Adds the reading of the answer; a call decides which statuses count as success.
    /// </summary>
    public abstract class RestCallBase<TRestResponse> : RestCallBase
    {
        public async Task<TRestResponse> CreateResponseAsync(HttpResponse httpResponse)
        {
            // Success is decided from the status alone before the body is read, so the response
            // flag is set even when no entity follows.
            var restResponse = CreateResponseObject(httpResponse.HttpStatusCode);
            await ProcessResponseAsync(httpResponse, restResponse);

            return restResponse;
        }

        protected abstract TRestResponse CreateResponseObject(HttpStatusCode httpStatusCode);

        protected abstract Task ProcessResponseAsync(HttpResponse httpResponse, TRestResponse restResponse);

        protected bool IsStatusSuccess(HttpStatusCode httpStatusCode)
        {
            // The set is rebuilt on every check, so each call goes through
            // AssembleSuccessStatusCodes again.
            var successStatusCodes = new HashSet<HttpStatusCode>();
            AssembleSuccessStatusCodes(successStatusCodes);

            return successStatusCodes.Contains(httpStatusCode);
        }

        /// <summary>
        /// 200 and 204 count as success; overrides add more, such as 201.
        /// </summary>
        protected virtual void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            // Overrides that call this base method keep 200 and 204; those that do not replace
            // them.
            successStatusCodes.Add(HttpStatusCode.OK);
            successStatusCodes.Add(HttpStatusCode.NoContent);
        }
    }
}
