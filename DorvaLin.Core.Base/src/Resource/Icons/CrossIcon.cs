/*
 * Abstract base type with no members; only subclasses can construct it.
 */
namespace DorvaLin.Core.Base.Resource.Icons
{
    public abstract class CrossIcon
    {
        protected CrossIcon()
        {

        }
    }
}
