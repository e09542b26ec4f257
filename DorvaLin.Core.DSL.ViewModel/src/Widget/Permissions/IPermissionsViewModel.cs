using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    /// <summary>
    /// The permissions block of a record form, in the edition's own layout (gW: internal and
    /// external permissions; TortaVel: participants and permission owners).
    /// </summary>
    public interface IPermissionsViewModel : IWidgetViewModel
    {
    }
}
