/*
 * Exposes Finished, which loops like the ICrossDispatcher sample test each pass.
 */
namespace DorvaLin.Core.Base.Session
{
    public interface ISessionToken
    {
        bool Finished { get; }
    }
}
