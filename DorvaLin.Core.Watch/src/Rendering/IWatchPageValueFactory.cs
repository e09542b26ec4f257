/*
 * Declares conversion of one core field into a watch page value.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.PageValue;

namespace DorvaLin.Core.Watch.Rendering
{
    public interface IWatchPageValueFactory
    {
        WatchPageValue CreatePageValue(ICoreField coreField);
    }
}
