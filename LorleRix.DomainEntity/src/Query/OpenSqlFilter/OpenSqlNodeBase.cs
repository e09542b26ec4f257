/*
 * Base of the OpenSQL nodes here. It stores the SQL text, an optional value and a fixed list of
 * children, and turns a node's Evaluate result into a yes or no for IsSatisfiedBy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
    public abstract class OpenSqlNodeBase : IOpenSqlNode, IQueryFilter
    {
        #region Fields

        private static readonly VelreRa.Logging.ILogger _logger = VelreRa.Logging.LogManager.Get<OpenSqlNodeBase>();

        #endregion


        #region Public properties

        public string Sql { get; set; }

        public string Value { get; }

        public abstract OpenSqlNodeType NodeType { get; }

        public IReadOnlyList<IOpenSqlNode> Children { get; }

        #endregion


        #region Constructor

        protected OpenSqlNodeBase(string sql, IEnumerable<IOpenSqlNode> children, string value = null)
        {
            Sql = sql;
            // ToArray copies the children once, which also runs lazy sequences such as
            // CloneChildren or an iterator; a null sequence becomes an empty array.
            Children = children?.ToArray() ?? new OpenSqlNodeBase[0];
            Value = value;
        }

        #endregion


        #region Public methods

        public bool IsSatisfiedBy(IDataObject dataObject)
        {
            try
            {
                var evaluationResult = Evaluate(dataObject);
                // Only a boxed true matches. False, null, a number or a list all count as no
                // match.
                return evaluationResult is bool && (bool) evaluationResult;
            }
            catch (Exception ex)
            {
                // Any exception from the tree is logged with Value and becomes no match instead of
                // reaching the caller.
                _logger.Error($"Failed evaluating OpenSQL filter \"{Value}\"", ex);
                return false;
            }
        }

        #endregion


        #region Abstract methods

        public abstract object Evaluate(IDataObject dataObject);

        public abstract IQueryFilter Clone();

        #endregion


        #region Protected methods

        protected IEnumerable<IOpenSqlNode> CloneChildren()
        {
            return Children.Select(child => (IOpenSqlNode) child.Clone());
        }

        #endregion
    }
}
