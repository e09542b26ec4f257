/*
 * Initialization error raised when the schema or definition of an object type cannot be loaded; it
 * names the type in its message and keeps the cause as its inner exception.
 */
using System;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Initialization;

namespace DorvaLin.Core.DSL.ViewModel.Definition
{
    public class DefinitionLoadException : ApplicationInitializationException
    {
        public DefinitionLoadException(ObjectTypeName objectTypeName, Exception exception)
            : base(string.Format("The schema or definition couldn't be loaded for '{0}'", objectTypeName), exception)
        {
        }
    }
}
