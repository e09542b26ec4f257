/*
 * Stands in for a real tag handler when tagging is not supported. It reports itself unavailable
 * and returns empty tag collections. Its editor ignores every change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Tagging;

namespace DorvaLin.Core.Framework.Data.Handler.Tagging
{
    internal class NullCoreTagHandler : NullCoreDataHandlerBase, ICoreTagHandler
    {
        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        public static ICoreTagHandler Instance { get; } = new NullCoreTagHandler();

        private NullCoreTagHandler() { }

        public bool Available => false;

        public bool Editable => false;

        public bool IsSmart => false;

        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        public Task<ICoreTagCollection> GetAllAsync() => Task.FromResult<ICoreTagCollection>(CoreTagCollection.Empty);

        public Task<ICoreTagCollection> GetFilteredAsync(CoreTagType? type, string source) => Task.FromResult<ICoreTagCollection>(CoreTagCollection.Empty);

        /// <summary>
        /// Each call returns a new editor whose Tags list stays empty whatever is added.
        /// </summary>
        public Task<ICoreUserTagEditor> GetUserTagEditorAsync() => Task.FromResult<ICoreUserTagEditor>(new NullCoreUserTagEditor());

        private class NullCoreUserTagEditor : ICoreUserTagEditor
        {
            public event EventHandler Changed
            {
                add { }
                remove { }
            }

            public IReadOnlyList<ICoreUserTag> Tags => Array.Empty<ICoreUserTag>();

            public Task<IReadOnlyList<ICoreUserTag>> GetAllTagsAsync() => Task.FromResult<IReadOnlyList<ICoreUserTag>>(Array.Empty<ICoreUserTag>());

            /// <summary>
            /// Mutations are accepted without error and have no effect, and Changed never fires.
            /// </summary>
            public void Add(string tag) { }
            public void Add(ICoreUserTag tag) { }
            public void Remove(ICoreUserTag tag) { }
            public void Replace(IEnumerable<ICoreUserTag> tags) { }
            public void Replace(IEnumerable<string> tags) { }
            public void Clear() { }
        }
    }
}
