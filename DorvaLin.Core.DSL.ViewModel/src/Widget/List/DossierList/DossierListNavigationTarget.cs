/*
 * Lists the three destinations a dossier list can navigate to.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.List.DossierList
{
    public enum DossierListNavigationTarget
    {
        ShowDossierRecords,
        ShowLinkedRecordsOfType,
        ShowObjectTypeSelectionList
    }
}
