/*
 * CombineAndAlso and CombineOrElse both go through Combine, which keeps the left lambda's
 * parameter and rewrites the right body onto it with ParameterReplacer before joining the two
 * bodies with the given operator.
 */
using System;
using System.Linq.Expressions;

namespace VelreRa.Extensions
{
    /// <summary>
    /// Joins two predicates into one lambda over a single parameter, so query providers (such as
    /// SQLite's) can translate the result; no Invoke node is left in it.
    /// </summary>
    public static class ExpressionExtensions
    {
        public static Expression<Func<T, bool>> CombineAndAlso<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.AndAlso);
        }

        public static Expression<Func<T, bool>> CombineOrElse<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.OrElse);
        }

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, BinaryExpression> combine)
        {
            var parameter = left.Parameters[0];
            // Without this rewrite, the right body would still refer to its own parameter, which
            // the new lambda does not declare.
            var rightBody = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(combine(left.Body, rightBody), parameter);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // This matches by reference, so only the right lambda's own parameter is swapped;
                // any other parameter, such as one of a nested lambda, is left as it is.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
