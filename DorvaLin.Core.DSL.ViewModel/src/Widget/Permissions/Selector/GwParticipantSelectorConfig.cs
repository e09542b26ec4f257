/*
 * Configuration for participant selection that always asks for all public entries to be shown.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    internal class GwParticipantSelectorConfig : IParticipantSelectorConfig
    {
        #region IParticipantSelectorConfig

        public bool ShowAllPublic => true;

        #endregion
    }
}
