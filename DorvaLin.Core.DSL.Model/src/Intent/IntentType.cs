/*
 * Intent variant, either Default (the zero value) or Overlay.
 */
namespace DorvaLin.Core.DSL.Model.Intent
{
    public enum IntentType
    {
        Default,
        Overlay
    }
}
