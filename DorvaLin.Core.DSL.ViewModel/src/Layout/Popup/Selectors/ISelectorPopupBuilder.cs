using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors
{
    /// <summary>
    /// Builder, um ein Popup-View mit einem oder mehreren Selektierbaren Werten zu erstellen.
    /// Das wird meistens über den PopupBuilderFactory hergestellt.
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public interface ISelectorPopupBuilder<TItem, TResult>
    {
        /// <summary>
        /// Setzt den Header des Popups
        /// </summary>
        /// <param name="caption">Titel des Popups</param>
        /// <returns></returns>
        ISelectorPopupBuilder<TItem, TResult> WithCaption(string caption);

        /// <summary>
        /// Einen Wert zum Popup hinzufügen
        /// </summary>
        /// <param name="caption">Titel des Wertes</param>
        /// <param name="item">eigentlicher Wert, wird bei der Auswahl zurückgegeben</param>
        /// <param name="selected">Gibt an, ob der standardmäßig ausgewählt ist.</param>
        /// <param name="configuratorAction">Konfiguriert ggf. den Wert-Ansicht</param>
        /// <returns></returns>
        ISelectorPopupBuilder <TItem, TResult> WithItem(string caption, TItem item, bool selected = false, Action<ISelectorPopupBuilderItemConfigurator> configuratorAction = null);

        /// <summary>
        /// Fügt das Popup einen Cancel-Button hinzu.
        /// Das Popup kann auch ohne Cancel geschlossen werden.
        /// </summary>
        /// <param name="buttonCaption">Optionaler Bezeichner für den Button, wenn nicht gesetzt wird der neutral Abbrechen alias Wert aus AppText.cs verwendet</param>
        /// <returns></returns>
        ISelectorPopupBuilder <TItem, TResult> WithCancelButton(string buttonCaption = null);

        /// <summary>
        /// Fügt dem Popup einen zusätzlichen Button hinzu.
        /// Das Resultat wird für den Button bereitgestellt.
        /// </summary>
        /// <param name="buttonCaption">Bezeichnung für den Button.</param>
        /// <returns></returns>
        ISelectorPopupBuilder <TItem, TResult> WithButton(string buttonCaption);

        /// <summary>
        /// Erstellt das Auswahl-Popup vom Builder.
        /// </summary>
        /// <returns></returns>
        ISelectorPopup<TResult> Build();
    }


    /// <summary>
    /// Generiertes Selektions-Popup für einzelne, oder mehrfachauswahl erstellt.
    /// </summary>
    /// <typeparam name="TResult">Rückgabetyp der Selektion. Einzeln, oder mehrfach</typeparam>
    public interface ISelectorPopup<TResult>
    {
        /// <summary>
        /// Zeigt das popup an und wartet auf eine Auswahl
        /// </summary>
        /// <returns></returns>
        Task<SelectorPopupResult<TResult>> ShowAsync();
    }

    /// <summary>
    /// Result-Type des Popups.
    /// </summary>
    public enum SelectorPopupResultType
    {
        /// <summary>
        /// Eintrag selektiert
        /// </summary>
        Selected,

        /// <summary>
        /// Button ausgewählt
        /// </summary>
        ButtonSelected,

        /// <summary>
        /// Abgebrochen
        /// </summary>
        Cancelled
    }
}
