/*
 * Binds property paths with reflection and PropertyChanged events. Create splits the lambda body
 * into Link objects, each pairing a target path (left of ==) with a source path (right of ==).
 * Each PropertyPath resolves its value by reading members one after another from a constant root.
 * It subscribes to every notifying object along the way and re-subscribes whenever one of them
 * reports a change. A Link copies between its two paths, with a flag that stops a copy from
 * bouncing back. The returned Chain owns all links, and disposing it detaches every handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Binding
{
    /// <summary>
    /// Keeps properties in step: the expression is one or more equalities joined by &&, each
    /// "left == right" with a property path on both sides (e.g. () => A == b.C.D). While the chain
    /// lives, a change notified anywhere along a right path is copied to its left property; with
    /// TwoWay, left changes are copied to the right as well. Dispose ends the chain.
    /// </summary>
    public static class PropertyChain
    {
        /// <summary>
        /// Each Link subscribes in its constructor, so the initial copy below already raises
        /// notifications; each link's _copying flag keeps that copy from echoing back to its
        /// source. Any other initialUpdate value copies nothing.
        /// </summary>
        public static IDisposable Create(PropertyChainDirection direction, PropertyChainInitialUpdate initialUpdate, Expression<Func<bool>> chainExpression)
        {
            var links = new List<Link>();
            // Links are collected in the left-to-right order of the && operands, and initial
            // copies run in that order.
            CollectLinks(chainExpression.Body, direction, links);

            foreach (var link in links)
            {
                if (initialUpdate == PropertyChainInitialUpdate.RightToLeft)
                    link.CopyRightToLeft();
                else if (initialUpdate == PropertyChainInitialUpdate.LeftToRight)
                    link.CopyLeftToRight();
            }

            return new Chain(links);
        }

        private static void CollectLinks(Expression expression, PropertyChainDirection direction, List<Link> links)
        {
            // Recurses into both sides, so A == B && C == D && E == F gives three links, one per
            // equality.
            if (expression.NodeType == ExpressionType.AndAlso)
            {
                var andAlso = (BinaryExpression)expression;
                CollectLinks(andAlso.Left, direction, links);
                CollectLinks(andAlso.Right, direction, links);
                return;
            }

            // Anything else, such as || or a method call, is rejected; a lone equality gives a
            // one-link chain.
            if (expression.NodeType != ExpressionType.Equal)
                throw new ArgumentException($"A property chain takes equalities joined by &&, not {expression.NodeType}.");

            var equal = (BinaryExpression)expression;
            // The left operand is always the target of right-to-left copies, and the right operand
            // is always the source.
            links.Add(new Link(new PropertyPath(equal.Left), new PropertyPath(equal.Right), direction));
        }

        private sealed class Chain : IDisposable
        {
            private List<Link> _links;

            public Chain(List<Link> links)
            {
                _links = links;
            }

            /// <summary>
            /// The field is cleared before the links are disposed, so a second Dispose call returns
            /// at once and does no work.
            /// </summary>
            public void Dispose()
            {
                var links = _links;
                _links = null;
                if (links == null)
                    return;
                foreach (var link in links)
                    link.Dispose();
            }
        }

        /// <summary>
        /// One "left == right" pair of the chain.
        /// </summary>
        private sealed class Link : IDisposable
        {
            private readonly PropertyPath _left;
            private readonly PropertyPath _right;
            /// <summary>
            /// True only while this link's target setter runs.
            /// </summary>
            private bool _copying;

            public Link(PropertyPath left, PropertyPath right, PropertyChainDirection direction)
            {
                _left = left;
                _right = right;
                // The right path is always watched; the left path is watched only for TwoWay.
                _right.Changed = CopyRightToLeft;
                _right.Listen();
                if (direction == PropertyChainDirection.TwoWay)
                {
                    _left.Changed = CopyLeftToRight;
                    _left.Listen();
                }
            }

            public void CopyRightToLeft() => Copy(_right, _left);

            public void CopyLeftToRight() => Copy(_left, _right);

            private void Copy(PropertyPath source, PropertyPath target)
            {
                // A set that notifies back must not start a copy the other way.
                if (_copying)
                    return;
                // If the source path is broken by a null on the way, nothing is copied and the
                // target keeps its old value.
                if (!source.TryGetValue(out var value))
                    return;
                // The finally block resets the flag even when the setter or a type conversion
                // throws, so later changes still copy.
                _copying = true;
                try
                {
                    target.TrySetValue(value);
                }
                finally
                {
                    _copying = false;
                }
            }

            public void Dispose()
            {
                _left.Dispose();
                _right.Dispose();
            }
        }

        /// <summary>
        /// A member path such as this.Form.BackgroundColor: a constant root and the members read
        /// from it one after another.
        /// </summary>
        private sealed class PropertyPath : IDisposable
        {
            private readonly object _root;
            private readonly MemberInfo[] _members;
            private readonly List<(INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
            private bool _disposed;

            public Action Changed { get; set; }

            public PropertyPath(Expression expression)
            {
                // Conversions added by the compiler (lifting to a nullable, boxing) are not part
                // of the path.
                while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
                    expression = ((UnaryExpression)expression).Operand;

                var members = new List<MemberInfo>();
                // Walks from the outermost member inward and inserts at the front, so the array
                // runs from the root outward. For example, a captured local b in b.C.D gives [b,
                // C, D] read from the closure constant.
                while (expression is MemberExpression memberExpression)
                {
                    members.Insert(0, memberExpression.Member);
                    // A static member has no instance expression, so the walk stops and the root
                    // stays null.
                    if (memberExpression.Expression == null)
                        break;
                    expression = memberExpression.Expression;
                }

                if (members.Count == 0)
                    throw new ArgumentException("A property chain compares property paths.");

                // A path that starts at a static member leaves _root null; any other start, such
                // as a method call result, throws.
                if (expression is ConstantExpression constantExpression)
                    _root = constantExpression.Value;
                else if (!(expression is MemberExpression staticMember && staticMember.Expression == null))
                    throw new ArgumentException($"A property path must start at a constant, not at {expression.NodeType}.");

                _members = members.ToArray();
            }

            private static object GetMemberValue(MemberInfo member, object owner)
            {
                switch (member)
                {
                    case PropertyInfo property:
                        return property.GetValue(owner);
                    case FieldInfo field:
                        return field.GetValue(owner);
                    default:
                        throw new NotSupportedException(member.MemberType.ToString());
                }
            }

            private static Type GetMemberType(MemberInfo member)
            {
                return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
            }

            /// <summary>
            /// Reads every member except the last. For b.C.D with b.C null, this returns false.
            /// </summary>
            private bool TryGetOwner(out object owner)
            {
                owner = _root;
                for (var index = 0; index < _members.Length - 1; index++)
                {
                    owner = GetMemberValue(_members[index], owner);
                    if (owner == null)
                        return false;
                }
                // A null final owner is accepted only when the last member is static.
                return owner != null || IsStatic(_members[_members.Length - 1]);
            }

            private static bool IsStatic(MemberInfo member)
            {
                // For a property, static-ness is taken from its getter, so a property without a
                // getter counts as not static.
                return member is PropertyInfo property ? property.GetMethod?.IsStatic == true : ((FieldInfo)member).IsStatic;
            }

            public bool TryGetValue(out object value)
            {
                value = null;
                if (!TryGetOwner(out var owner))
                    return false;
                value = GetMemberValue(_members[_members.Length - 1], owner);
                return true;
            }

            /// <summary>
            /// Does nothing when the owner can't be reached, mirroring TryGetValue.
            /// </summary>
            public void TrySetValue(object value)
            {
                if (!TryGetOwner(out var owner))
                    return;

                var member = _members[_members.Length - 1];
                var memberType = GetMemberType(member);
                // Null passes through unconverted. A value of another type is converted to the
                // member's underlying type, for example an int into a long? property becomes a
                // long. An enum member is built from the value with Enum.ToObject. Exceptions from
                // Convert.ChangeType propagate to the caller.
                if (value != null && !memberType.IsInstanceOfType(value))
                {
                    var targetType = Nullable.GetUnderlyingType(memberType) ?? memberType;
                    value = targetType.IsEnum ? Enum.ToObject(targetType, value) : Convert.ChangeType(value, targetType);
                }

                switch (member)
                {
                    case PropertyInfo property:
                        property.SetValue(owner, value);
                        break;
                    case FieldInfo field:
                        field.SetValue(owner, value);
                        break;
                }
            }

            /// <summary>
            /// Listens on every object along the path; a change re-attaches the listeners, since
            /// the objects further down may have been replaced.
            /// </summary>
            public void Listen()
            {
                // Old handlers are removed first so repeated calls never stack subscriptions; a
                // disposed path stops after that removal.
                Unsubscribe();
                if (_disposed)
                    return;

                var owner = _root;
                for (var index = 0; index < _members.Length; index++)
                {
                    if (owner == null)
                        break;

                    if (owner is INotifyPropertyChanged notifyingOwner)
                    {
                        var memberName = _members[index].Name;
                        // A null or empty property name means the whole object changed, so it also
                        // counts as a change to this member.
                        PropertyChangedEventHandler handler = (sender, args) =>
                        {
                            if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == memberName)
                                OnPathChanged();
                        };
                        notifyingOwner.PropertyChanged += handler;
                        _subscriptions.Add((notifyingOwner, handler));
                    }

                    // The last member's value is never read or listened to. For b.C.D, the
                    // listeners sit on the closure for b, on b for C, and on C for D.
                    if (index < _members.Length - 1)
                        owner = GetMemberValue(_members[index], owner);
                }
            }

            /// <summary>
            /// Listeners are rebuilt before Changed runs, so the copy reads through any replaced
            /// objects and later changes on them are heard.
            /// </summary>
            private void OnPathChanged()
            {
                if (_disposed)
                    return;
                Listen();
                Changed?.Invoke();
            }

            private void Unsubscribe()
            {
                foreach (var (owner, handler) in _subscriptions)
                    owner.PropertyChanged -= handler;
                _subscriptions.Clear();
            }

            /// <summary>
            /// The flag is set before unsubscribing, so a notification already in progress cannot
            /// call Listen and re-attach handlers.
            /// </summary>
            public void Dispose()
            {
                _disposed = true;
                Unsubscribe();
            }
        }
    }
}
