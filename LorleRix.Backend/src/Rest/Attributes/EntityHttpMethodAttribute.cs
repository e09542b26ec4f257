/*
 * Adds an optional entity property name to the HTTP method attribute; the constructor is
 * protected, so only subclasses set it.
 */
namespace LorleRix.Backend.Rest.Attributes
{
    public class EntityHttpMethodAttribute : HttpMethodAttribute
    {
        public string EntityFieldName { get; }

        protected EntityHttpMethodAttribute(string entityFieldName)
        {
            EntityFieldName = entityFieldName;
        }
    }
}
