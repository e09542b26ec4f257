/*
 * Callback that receives the IActivationService to act on.
 */
namespace DorvaLin.CrossApp.Core.Services.Activation
{
    public delegate void ActivationAction(IActivationService activationService);
}
