using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Tagging;

namespace DorvaLin.Core.Framework.Data.Handler.Tagging {
    /// <summary>
    /// Tags of the handled record; check Available before calling GetFilteredAsync.
    /// </summary>
    public interface ICoreTagHandler : ICoreDataHandler {
        bool Available { get; }
        bool Editable { get; }
        /// <summary>
        /// True for tags that are not set by hand.
        /// </summary>
        bool IsSmart { get; }

        event System.EventHandler Changed;

        Task<ICoreTagCollection> GetAllAsync();
        /// <summary>
        /// Returns the collection of tags that match the type and source.
        /// Can only be called if the tag handler is available!
        /// </summary>
        /// <param name="type">If <code>null</code> the collection will not be filtered by tag type.</param>
        /// <param name="source">If <code>null</code> the collection will not be filtered by source.</param>
        Task<ICoreTagCollection> GetFilteredAsync( CoreTagType? type, string source );

        /// <summary>
        /// Editor for the user's own tags.
        /// </summary>
        Task<ICoreUserTagEditor> GetUserTagEditorAsync();
    }
}
