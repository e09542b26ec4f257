using System;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    /// <summary>
    /// What the link search form handed back when it was dismissed: the chosen record (null when
    /// nothing was chosen), and the means to keep the search form open.
    /// </summary>
    public class LinkSearchFormSelection
    {
        private readonly Action _keepSelectorOpen;

        public LinkSearchFormSelection(ICoreDataObject selectedCoreDataObject, Action keepSelectorOpen)
        {
            SelectedCoreDataObject = selectedCoreDataObject;
            _keepSelectorOpen = keepSelectorOpen;
        }

        public ICoreDataObject SelectedCoreDataObject { get; }

        /// <summary>
        /// Cancels the dismissal of the search form, so it stays open.
        /// </summary>
        public void KeepSelectorOpen()
        {
            _keepSelectorOpen?.Invoke();
        }
    }
}
