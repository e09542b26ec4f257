/*
 * Answers false for ShowAllPublic, the only setting this configuration exposes.
 */
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.CrossApplication.PIA
{
    internal class PIAParticipantSelectorConfig : IParticipantSelectorConfig
    {
        public bool ShowAllPublic => false;
    }
}
