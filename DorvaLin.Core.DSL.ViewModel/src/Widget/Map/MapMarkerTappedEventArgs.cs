/*
 * Carries a tapped map marker's count and selected flag to event handlers; both values are fixed
 * at construction.
 */
using System;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Map{
    public class MapMarkerTappedEventArgs : EventArgs {
        #region properties

        public int Count { get; }
        public bool Selected { get; }

        #endregion

        public MapMarkerTappedEventArgs(int count, bool selected) {
            Count = count;
            Selected = selected;
        }
    }
}
