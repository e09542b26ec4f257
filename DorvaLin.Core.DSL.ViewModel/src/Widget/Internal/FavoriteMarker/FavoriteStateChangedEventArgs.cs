/*
 * Carries an object of any type and the favorization state it changed to, for event handlers.
 */
using System;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    public class FavoriteStateChangedEventArgs<T> : EventArgs
    {
        public T Object { get; }
        public FavorizationState NewState { get; }
        /// <summary>
        /// Both values are set only here, since the properties have no setters.
        /// </summary>
        public FavoriteStateChangedEventArgs(T @object, FavorizationState newState)
        {
            Object = @object;
            NewState = newState;
        }
    }
}
