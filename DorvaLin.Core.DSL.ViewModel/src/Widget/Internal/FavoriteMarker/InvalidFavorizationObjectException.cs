/*
 * Runtime exception with a fixed message and no inner exception, for objects whose type cannot be
 * favorized.
 */
using DorvaLin.Core.DSL.ViewModel.RuntimeException;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    public class InvalidFavorizationObjectException : ApplicationRuntimeException
    {
        public InvalidFavorizationObjectException()
            : base("This type is not supported to be favorized", null)
        {
        }
    }
}
