/*
 * Event data carrying the favorizable object whose favorite state changed; the object is fixed at
 * construction and exposed read-only.
 */
using System;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    public class FavoriteStateChangedEventArgs : EventArgs
    {
        public IFavorizableObject FavorizableObject { get; }

        public FavoriteStateChangedEventArgs(IFavorizableObject favorizableObject)
        {
            FavorizableObject = favorizableObject;
        }
    }
}
