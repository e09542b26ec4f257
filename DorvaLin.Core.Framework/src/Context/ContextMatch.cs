/*
 * Records the result of matching an exported context: whether it succeeded, the exported context,
 * and the imports it offers. Instances come only from the static members, and Unsuccessful is one
 * shared instance with no exported context. Imports never returns null and falls back to an empty
 * sequence when none were given.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    /// <summary>
    ///     Checks an exported context against the constraint from a specific context definition
    ///     and creates a list of imports which can be imported from a specific definition.
    /// </summary>
    public class ContextMatch
    {
        private readonly IReadOnlyCollection<ContextItemImport> _contextItemImports;
        internal IExportedContext ExportedContext { get; }
        public bool Success { get; }

        public IEnumerable<ContextItemImport> Imports
        {
            get
            {
                IEnumerable<ContextItemImport> contextMatchInfos = _contextItemImports;
                return contextMatchInfos ?? Enumerable.Empty<ContextItemImport>();
            }
        }

        /// <summary>
        /// Private, so every instance comes from the factory members. Imports defaults to null,
        /// which the Imports property turns into an empty sequence.
        /// </summary>
        private ContextMatch(bool success, IExportedContext exportedContext, IReadOnlyCollection<ContextItemImport> imports = null)
        {
            Success = success;
            ExportedContext = exportedContext;
            _contextItemImports = imports;
        }

        /// <summary>
        /// Wraps the name and item into a single import.
        /// </summary>
        public static ContextMatch CreateWithImport(IExportedContext exportedContext, string importContextItemName, IContextItem contextItemToImport)
        {
            return CreateWithImport(exportedContext, new ContextItemImport(importContextItemName, contextItemToImport));
        }

        public static ContextMatch CreateWithImport(IExportedContext exportedContext, ContextItemImport contextItemImport)
        {
            return new ContextMatch(true, exportedContext, new[] { contextItemImport });
        }

        public static ContextMatch CreateWithImports(IExportedContext exportedContext, IReadOnlyCollection<ContextItemImport> contextItemImports)
        {
            return new ContextMatch(true, exportedContext, contextItemImports);
        }

        public static ContextMatch CreateWithoutImports(IExportedContext exportedContext)
        {
            // A null or empty exported context returns one shared successful instance with a null
            // ExportedContext, so callers cannot tell which empty context was passed.
            if (exportedContext == null || exportedContext.IsEmpty)
                return EmptySuccessfulMatch;

            return new ContextMatch(true, exportedContext);
        }

        private static readonly ContextMatch EmptySuccessfulMatch = new ContextMatch(true, null);

        public static ContextMatch Unsuccessful { get; } = new ContextMatch(false, null);
    }
}
