/*
 * Represents an IsInDossier condition in an OpenSQL filter tree. It can be built from raw SQL
 * text, or from a scope, two type names and a source GUID that are formatted into that text. In
 * memory it always evaluates to false.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlIsInDossierNode : OpenSqlNodeBase
    {
        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.IsInDossier; }
        }


        public OpenSqlIsInDossierNode(string sql, IEnumerable<IOpenSqlNode> children)
            : base(sql, children)
        {
            
        }


        public OpenSqlIsInDossierNode(string dossierScope, ObjectTypeName targetType, ObjectTypeName sourceType, GUID sourceGuid)
            : this(CreateSql(targetType, sourceType, sourceGuid, dossierScope), Enumerable.Empty<IOpenSqlNode>())
        {

        }


        /// <summary>
        /// The source GUID is written in hexadecimal form. Only the resulting text is kept, so
        /// Clone rebuilds the node from Sql alone.
        /// </summary>
        private static string CreateSql(ObjectTypeName targetType, ObjectTypeName sourceType, GUID sourceGuid, string dossierScope)
        {
            return $"{targetType}.IsInDossier({dossierScope};{sourceType}:{sourceGuid.AsHexadecimal})";
        }


        public override object Evaluate(IDataObject dataObject)
        {
            return false;
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlIsInDossierNode(Sql, CloneChildren());
        }
    }
}
