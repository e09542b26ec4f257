/*
 * Class attributes that choose the HTTP verb for a call. Each subclass overrides Method with its
 * own initializer, and the base defaults to GET. Post and Put derive from the entity variant, so
 * they can also name an entity property; Get and Delete cannot.
 */
using System;
using System.Net.Http;

namespace LorleRix.Backend.Rest.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HttpMethodAttribute : Attribute
    {
        public virtual HttpMethod Method { get; protected set; } = HttpMethod.Get;
    }

    public class HttpMethodDeleteAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method { get; protected set; } = HttpMethod.Delete;
    }

    public class HttpMethodGetAttribute : HttpMethodAttribute
    {
        public override HttpMethod Method { get; protected set; } = HttpMethod.Get;
    }

    public class HttpMethodPostAttribute : EntityHttpMethodAttribute
    {
        public override HttpMethod Method { get; protected set; } = HttpMethod.Post;

        /// <summary>
        /// Passes null, so GetRequestEntityNameAnnotation yields null for a bare [HttpMethodPost].
        /// </summary>
        public HttpMethodPostAttribute() : base(null)
        {
        }

        public HttpMethodPostAttribute(string entityFieldName) : base(entityFieldName)
        {
        }
    }

    public class HttpMethodPutAttribute : EntityHttpMethodAttribute
    {
        public override HttpMethod Method { get; protected set; } = HttpMethod.Put;

        public HttpMethodPutAttribute() : base(null)
        {
        }

        public HttpMethodPutAttribute(string entityFieldName) : base(entityFieldName)
        {
        }
    }
}
