/*
 * Empty marker interface, with no members, shared by the page item types.
 */
namespace DorvaLin.Core.Watch.Content.PageItem
{
    public interface IWatchPageItem
    {

    }
}
