/*
 * Builds an HttpRequest from attributes on the concrete call class: the path from RestPath, the
 * method from its annotation, headers from HttpHeader attributes plus subclass-filled ones, and
 * query parameters from QueryParameter and QueryFlag attributes. An If-None-Match header is added
 * when the call implements IETagRestCall with a non-empty tag. The body is supplied lazily:
 * AssembleRequestEntity reads the property named by the request-entity annotation and passes
 * streams through, reads files or stream providers, or serializes the value to JSON. Multipart
 * messages are written by an EntityStreamWriter instead. OnHttpRequestCreated runs last before the
 * request is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using Newtonsoft.Json;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest
{
    public abstract class RestCallBase
    {
        /// <summary>
        /// Static, so every call on every thread shares one serializer; MaxDepth 1024 bounds the
        /// JSON nesting it reads.
        /// </summary>
        protected static readonly JsonSerializer JsonSerializer = JsonSerializer.Create(new JsonSerializerSettings { MaxDepth = 1024 });
        /// <summary>
        /// Passing false means no byte-order mark is written before serialized JSON.
        /// </summary>
        protected static readonly Encoding JsonEncoding = new UTF8Encoding(false);

        private const int SERIALIZE_BUFFER_SIZE = 1024;

        public HttpRequest CreateHttpRequest(string basePath)
        {
            string path = AssemblePath();
            var httpRequest = new HttpRequest(basePath + path)
            {
                Method = this.GetMethodAnnotation(),
                EntityStreamProvider = AssembleRequestEntity,
                EntityStreamWriter = GetEntityStreamWriter()
            };
            

            var httpHeaders = GetHttpHeadersFromAnnotations();
            FillParametrizedHeaders(httpHeaders);
            httpRequest.Headers.AddAll(httpHeaders);

            httpRequest.QueryParameters.AddRange(GetQueryParametersFromAnnotations());

            // The tag is wrapped in quotes, the reverse of the quote stripping applied when ETags
            // are read from responses.
            if (this is IETagRestCall && !string.IsNullOrEmpty(((IETagRestCall)this).IfNoneMatchEtag))
            {
                httpRequest.Headers.Add("If-None-Match", "\"" + ((IETagRestCall) this).IfNoneMatchEtag + "\"");
            }

            // The attribute is looked up on the runtime subclass type.
            httpRequest.SuppressLoggingNotFoundErrors = GetType().GetTypeInfo().GetCustomAttribute<SuppressLoggingNotFoundErrorsAttribute>() != null;

            OnHttpRequestCreated(httpRequest);

            return httpRequest;
        }

        protected virtual void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            
        }

        protected virtual string AssemblePath()
        {
            return (this.GetStringAttribute<RestPathAttribute>() ?? string.Empty).TrimStart('/');
        }

        protected virtual void FillParametrizedHeaders(HttpHeaderCollection httpHeadersFromAnnotations)
        {}

        /// <summary>
        /// A null entity yields Stream.Null through Serialize, and a MultipartRequestMessage yields
        /// null because its body comes from EntityStreamWriter.
        /// </summary>
        protected virtual async Task<Stream> AssembleRequestEntity()
        {
            string requestEntityName = this.GetRequestEntityNameAnnotation();
            object requestEntity = this.GetPropertyValue(requestEntityName);

            if (requestEntity is Stream stream)
            {
                return stream;
            }

            if (requestEntity is ICrossPlatformFile file)
            {
                return await file.ReadStreamAsync();
            }

            if (requestEntity is IStreamProvider streamProvider)
            {
                return await streamProvider.GetStreamAsync();
            }
            
            return Serialize(requestEntity);
        }

        /// <summary>
        /// Reads the same property as AssembleRequestEntity, but at request creation rather than
        /// when the body is requested.
        /// </summary>
        private Func<Stream, Task> GetEntityStreamWriter()
        {
            string requestEntityName = this.GetRequestEntityNameAnnotation();
            object requestEntity = this.GetPropertyValue(requestEntityName);
            if (requestEntity is MultipartRequestMessage multipartRequestMessage)
            {
                return (Stream stream) => MultipartRequestMessageConverter.WriteToStreamAsync(multipartRequestMessage, stream);
            }

            return null;
        }

        private HttpHeaderCollection GetHttpHeadersFromAnnotations()
        {
            return new HttpHeaderCollection(this.GetStringAttributes<HttpHeaderAttribute>().Select(header => new HttpHeader(header.Key, header.Value)));
        }

        private QueryParameterCollection GetQueryParametersFromAnnotations()
        {
            var queryParameters = new QueryParameterCollection();

            var restCallTypeInfo = GetType().GetTypeInfo();
            var queryParameterAttributes = restCallTypeInfo.GetCustomAttributes<QueryParameterAttribute>();

            // Each QueryParameter is first passed through SubstituteValueParameters with this
            // call. A QueryFlag is added only when EvaluateConditionParameters returns true for
            // this call.
            queryParameters.AddRange(queryParameterAttributes.Select(queryParameterAttribute => queryParameterAttribute.QueryParameter.SubstituteValueParameters(this))); 

            var queryFlagAttributes = restCallTypeInfo.GetCustomAttributes<QueryFlagAttribute>();
            queryParameters.AddRange(queryFlagAttributes.Where(flagAttribute => flagAttribute.QueryFlag.EvaluateConditionParameters(this)).Select(flagAttribute => flagAttribute.QueryFlag));

            return queryParameters;
        }

        private Stream Serialize<T>(T entity)
        {
            if (entity == null)
            {
                return Stream.Null;
            }

            if (entity is MultipartRequestMessage)
            {
                return null;
            }

            var stream = new MemoryStream();

            // leaveOpen keeps the MemoryStream usable after the writers are disposed, which
            // flushes the JSON into it.
            using (var textWriter = new StreamWriter(stream, JsonEncoding, SERIALIZE_BUFFER_SIZE, leaveOpen: true))
            using (var jsonWriter = new JsonTextWriter(textWriter))
            {
                JsonSerializer.Serialize(jsonWriter, entity);
            }

            // Rewinds to the start so the consumer reads the whole JSON body instead of an empty
            // tail.
            stream.Seek(0, SeekOrigin.Begin);
            
            return stream;
        }
    }
}
