using System;
using System.Net.Http;

namespace VelreRa.Attributes
{
    /// <summary>
    /// The request's HTTP method; a call without one is sent as GET.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class HttpMethodAttribute : Attribute
    {
        public abstract HttpMethod Method { get; }

        /// <summary>
        /// The property of the call whose value is sent as the request body; null sends none.
        /// </summary>
        public string EntityPropertyName { get; protected set; }
    }

    public class HttpMethodGetAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method => HttpMethod.Get;
    }

    public class HttpMethodDeleteAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method => HttpMethod.Delete;
    }

    public class HttpMethodPostAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method => HttpMethod.Post;

        public HttpMethodPostAttribute()
        {
        }

        public HttpMethodPostAttribute(string entityPropertyName)
        {
            EntityPropertyName = entityPropertyName;
        }
    }

    public class HttpMethodPutAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method => HttpMethod.Put;

        public HttpMethodPutAttribute()
        {
        }

        public HttpMethodPutAttribute(string entityPropertyName)
        {
            EntityPropertyName = entityPropertyName;
        }
    }
}
