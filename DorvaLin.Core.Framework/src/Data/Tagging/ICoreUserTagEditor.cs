/*
 * Edits a list of user tags: add by text or tag object, remove, replace with tags or strings, or
 * clear, with a Changed event; GetAllTagsAsync fetches the available tags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public interface ICoreUserTagEditor
    {
        event EventHandler Changed;

        IReadOnlyList<ICoreUserTag> Tags { get; }

        Task<IReadOnlyList<ICoreUserTag>> GetAllTagsAsync();

        void Add(string tag);
        void Add(ICoreUserTag tag);
        void Remove(ICoreUserTag tag);

        void Replace(IEnumerable<ICoreUserTag> tags);
        void Replace(IEnumerable<string> tags);

        void Clear();
    }
}
