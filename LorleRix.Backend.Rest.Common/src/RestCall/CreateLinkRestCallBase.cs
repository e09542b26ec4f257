/*
 * Abstract base for linking a source object to a target object through a dossier POST, with the
 * path and query placeholders filled from its properties. Subclasses set the source and target
 * type names and ids, which stay null until then. Attribute is read from the stored LinkTarget on
 * each access.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpMethodPost]
    [RestPath("/type/{SourceObjectTypeName}/{SourceGguid}/dossier")]
    [QueryParameter("gguid2", "{TargetGguid}")]
    [QueryParameter("object-type2", "{TargetObjectTypeName}")]
    [QueryParameter("attribute", "{Attribute}")]
    public abstract class CreateLinkRestCallBase : XrmRestCall
    {
        protected readonly LinkTarget LinkTarget;
        public string SourceObjectTypeName { get; protected set; }
        public string SourceGguid { get; protected set; }
        public string TargetObjectTypeName { get; protected set; }
        public string TargetGguid { get; protected set; }
        public string Attribute => LinkTarget.Attribute;

        protected CreateLinkRestCallBase(LinkTarget linkTarget)
        {
            LinkTarget = linkTarget;
        }
    }
}
