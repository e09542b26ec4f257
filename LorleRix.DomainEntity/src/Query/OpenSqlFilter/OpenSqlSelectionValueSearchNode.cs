/*
 * Tests whether a field's text contains any of a set of selection value GUIDs, optionally negated.
 * The node is built either from parsed children and a flag, or from a field name and GUIDs. In the
 * second case the SQL text and the children are generated: one table field node followed by one
 * hex number node per GUID. Evaluate reads the field through the first child and searches its text
 * for each GUID in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public class OpenSqlSelectionValueSearchNode : OpenSqlNodeBase
    {
        #region Public properties

        public override OpenSqlNodeType NodeType
        {
            get { return OpenSqlNodeType.SelectionValueSearch; }
        }

        /// <summary>
        /// When true, a found GUID gives false, while no match, an empty field or a first child
        /// that is not a field node give true.
        /// </summary>
        public bool Negative { get; }

        #endregion


        #region Constructor

        public OpenSqlSelectionValueSearchNode(string sql, IEnumerable<IOpenSqlNode> children, bool negative)
            : base(sql, children)
        {
            Negative = negative;
        }


        public OpenSqlSelectionValueSearchNode(FieldName fieldName, bool negative = false, params GUID[] selectionValueGuids)
            : base(CreateSql(fieldName, selectionValueGuids, negative), CreateChildren(fieldName, selectionValueGuids))
        {
            Negative = negative;
        }


        private static string CreateSql(FieldName fieldName, GUID[] selectionValueGuids, bool negative)
        {
            var guids = string.Join(",", selectionValueGuids.Select(guid => guid.AsHexadecimal));
            // When negative is set the text starts with Not; the GUIDs are joined by commas in
            // hexadecimal form.
            return $"{(negative ? "Not" : "")}ContainsSelectionValue({fieldName}; {guids})";
        }


        /// <summary>
        /// This is an iterator, so it runs when the base constructor copies the children. The table
        /// field node gets the object type name as its table name.
        /// </summary>
        private static IEnumerable<IOpenSqlNode> CreateChildren(FieldName fieldName, GUID[] selectionValueGuids)
        {
            ObjectTypeName objectTypeName;
            FieldName targetFieldName;
            fieldName.ExtractObjectTypeNameAndFieldName(out objectTypeName, out targetFieldName);
            yield return new OpenSqlTableFieldNode(fieldName, Enumerable.Empty<IOpenSqlNode>(),
                objectTypeName, fieldName);

            foreach (var guid in selectionValueGuids)
            {
                yield return new OpenSqlHexNumberNode(guid.AsHexadecimal, Enumerable.Empty<IOpenSqlNode>(),
                    guid.AsHexadecimal);
            }
        }

        #endregion


        #region Public methods

        public override object Evaluate(IDataObject dataObject)
        {
            // At least a field node and one value are needed, so a node built with no GUIDs throws
            // here.
            if (Children.Count < 2)
            {
                throw new OpenSqlEvaluationException(
                    $"Invalid number of children {Children.Count} in {NodeType}.");
            }

            var fieldNode = Children[0] as OpenSqlTableFieldNode;
            if (fieldNode == null)
            {
                return Negative;
            }

            var fieldValue = fieldNode.Evaluate(dataObject).ConvertObjectValue<string>();
            if (string.IsNullOrEmpty(fieldValue))
            {
                return Negative;
            }

            foreach (var valueNode in Children.Skip(1))
            {
                var hexNode = valueNode as OpenSqlHexNumberNode;
                GUID guid;
                // A value child that is not a hex node, or that does not parse, makes the result
                // false whatever Negative says.
                if (hexNode == null || !GUID.TryParse(hexNode.Value, out guid))
                {
                    return false;
                }

                // Matching is a case-insensitive substring search for the GUID's string form in
                // the field text, not a parse of the field.
                if (fieldValue.IndexOf(guid.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return !Negative;
                }
            }

            return Negative;
        }


        public override IQueryFilter Clone()
        {
            return new OpenSqlSelectionValueSearchNode(Sql, CloneChildren(), Negative);
        }

        #endregion
    }
}
