/*
 * Exposes, through one property, the Platform value the running code reports.
 */
namespace DorvaLin.Core.Base.Feature.DataProvider.Platforms
{
    public interface IPlatformProvider
    {
        Platform Platform { get; }
    }
}
