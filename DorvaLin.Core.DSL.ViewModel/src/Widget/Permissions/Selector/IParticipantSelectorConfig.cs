/*
 * Configuration for a participant selector, holding the single ShowAllPublic flag.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public interface IParticipantSelectorConfig
    {
        bool ShowAllPublic { get; }
    }
}
