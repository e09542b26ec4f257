/*
 * Reports the result of matching a transition against an exported context: whether it succeeded,
 * which context it used and which context items to import. The constructor is private, so
 * instances come only from the static factories and the two shared instances.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
   public class ContextTransitionMatch
   {
      internal IExportedContext ExportedContext { get; }
      public bool Success { get; }

      private readonly IReadOnlyCollection<ContextItemImport> _contextItemImports;

      /// <summary>
      /// Never null: a match created without imports yields an empty sequence.
      /// </summary>
      public IEnumerable<ContextItemImport> Imports => _contextItemImports ?? Enumerable.Empty<ContextItemImport>();

      private ContextTransitionMatch(bool success, IExportedContext exportedContext, IReadOnlyCollection<ContextItemImport> imports = null)
      {
         Success = success;
         ExportedContext = exportedContext;
         _contextItemImports = imports;
      }

      /// <summary>
      /// Shared by every successful match over a null or empty exported context. Its
      /// ExportedContext is null even when an empty context was passed in.
      /// </summary>
      private static readonly ContextTransitionMatch EmptySuccessfulMatch = new ContextTransitionMatch(true, null, null);
      /// <summary>
      /// Shared failure instance, with no context and no imports.
      /// </summary>
      public static ContextTransitionMatch Unsuccessful { get; } = new ContextTransitionMatch(false, null, null);

      public static ContextTransitionMatch CreateWithImport(IExportedContext exportedContext, string importContextItemName,
                                                            IContextItem contextItemToImport)
      {
         // Wraps the name and item into a single import and delegates.
         return CreateWithImport(exportedContext, new ContextItemImport(importContextItemName, contextItemToImport));
      }

      public static ContextTransitionMatch CreateWithImport(IExportedContext exportedContext, ContextItemImport contextItemImport)
      {
         return new ContextTransitionMatch(true, exportedContext, new[] { contextItemImport });
      }

      public static ContextTransitionMatch CreateWithImports(IExportedContext exportedContext,
                                                             IReadOnlyCollection<ContextItemImport> contextItemImports)
      {
         // The caller's collection is stored as is, so later changes to it show through Imports.
         return new ContextTransitionMatch(true, exportedContext, contextItemImports);
      }

      public static ContextTransitionMatch CreateWithoutImports(IExportedContext exportedContext)
      {
         // we optimize empty data object context processing by having an empty, successful match instance
         if (exportedContext == null || exportedContext.IsEmpty)
         {
            return EmptySuccessfulMatch;
         }

         // A non-empty context gets its own instance with no imports.
         return new ContextTransitionMatch(true, exportedContext);
      }

   }
}
