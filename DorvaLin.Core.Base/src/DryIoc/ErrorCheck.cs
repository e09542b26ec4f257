/*
 * Enumerates the kinds of error check. Unspecified is the first member, so it has value zero and
 * is what a default ErrorCheck holds.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DryIoc
{
    /// <summary>Kind of the error check.</summary>
    public enum ErrorCheck
    {
        /// <summary>Nothing special.</summary>
        Unspecified,

        InvalidCondition,

        IsNull,

        IsNotOfType,

        TypeIsNotOfType,

        OperationThrows
    }
}
