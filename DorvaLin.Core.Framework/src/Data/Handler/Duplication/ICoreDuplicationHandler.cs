using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Handler.Duplication {
    /// <summary>
    /// Creates and commits copies of a record; IsDuplicate marks the copy, not the source.
    /// </summary>
    public interface ICoreDuplicationHandler : ICoreDataHandler {
        /// <summary>
        /// When false, DuplicateAsync throws the not-duplicatable exception instead of returning.
        /// </summary>
        bool IsDuplicatable { get; }
        bool IsDuplicate { get; }

        /// <exception cref="CoreDataObjectNotDuplicatableException">
        ///   Thrown when the <see cref="ICoreDataObject" /> is generally
        ///   not duplicatable, e.g. read-only.
        /// </exception>
        /// <exception cref="CoreDataObjectDuplicationFailureException">
        ///   Thrown when the duplication process fails to complete.
        /// </exception>
        Task<ICoreDataObject> DuplicateAsync(
            bool duplicatePermissions,
            bool duplicateLinks,
            CancellationToken cancellationToken = default );

        /// <exception cref="CoreDataObjectNotDuplicateException">
        ///   Thrown when the <see cref="ICoreDataObject" /> is
        ///   <see cref="IsDuplicate">not a duplicate</see>.
        /// </exception>
        /// <exception cref="CoreClientOperationFailedException">
        ///   Thrown when the commit process failed for various reasons.
        /// </exception>
        Task<CoreDataObjectTag> CommitAsync( CancellationToken cancellationToken = default );

        /// <summary>
        /// Internal step that flips IsDuplicate so a later CommitAsync is accepted.
        /// </summary>
        internal void MarkAsDuplicate();
    }
}
