namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    /// <inheritdoc cref="IParticipantSelectorConfig"/>
    internal class TortaVelParticipantSelectorConfig : IParticipantSelectorConfig
    {
        /// <inheritdoc cref="IParticipantSelectorConfig.ShowAllPublic"/>
        public bool ShowAllPublic => false;
    }
}
