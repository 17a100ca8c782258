/*
 * Merges two predicates into a single lambda with one parameter, joined by && or ||. The right
 * predicate's parameter is swapped for the left one's, so the result is a plain body that LINQ to
 * Entities can translate, without an Invoke.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Renvetec.Framework
{
    /// <summary>
    /// Combines two predicates into one that LINQ to Entities can translate
    /// </summary>
    public static class ExpressionExtension
    {
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.AndAlso);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.OrElse);
        }

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right, Func<Expression, Expression, BinaryExpression> merge)
        {
            // A null side is ignored, so the other predicate is returned unchanged. Two nulls give
            // null.
            if (left == null)
                return right;
            if (right == null)
                return left;

            // Without this swap, the merged body would refer to right's parameter, which the new
            // lambda does not declare.
            var body = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            // The result reuses left's parameter list.
            return Expression.Lambda<Func<T, bool>>(merge(left.Body, body), left.Parameters);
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
                // Parameters are matched by reference, so only this exact ParameterExpression
                // instance is replaced.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
