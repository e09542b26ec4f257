/*
 * Loads the user tags and pages through smart tag search results by search text, page number and
 * page size; the cancellation token is optional.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public interface ICoreTagRepository
    {
        Task<IReadOnlyList<ICoreUserTag>> GetUserTagsAsync();
        Task<IReadOnlyList<ICoreSmartTag>> SearchTagsAsync(string value, int page, int pageSize, CancellationToken? cancellationToken = null);
    }
}
