/*
 * Exception type that carries no message or inner exception of its own.
 */
using System;

namespace DorvaLin.Core.Storage.Common.Migration
{
    public sealed class InvalidMigrationOrderException : Exception
    {
        public InvalidMigrationOrderException()
        {
        }
    }
}
