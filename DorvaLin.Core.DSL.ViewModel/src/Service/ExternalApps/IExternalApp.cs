/*
 * Identifies an external app by an id and a display name.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.ExternalApps
{
    public interface IExternalApp
    {
        string Id { get; }
        string DisplayName { get; }
    }
}
