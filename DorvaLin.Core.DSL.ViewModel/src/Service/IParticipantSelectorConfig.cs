/*
 * Configuration holding the participant selector's show-all-public flag.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IParticipantSelectorConfig
    {
        bool ShowAllPublic { get; }
    }
}
