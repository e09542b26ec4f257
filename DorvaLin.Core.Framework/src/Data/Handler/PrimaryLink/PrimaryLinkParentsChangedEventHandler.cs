/*
 * Signature for handlers of the primary link parents changed event.
 */
namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
   public delegate void PrimaryLinkParentsChangedEventHandler(object sender, PrimaryLinkParentsChangedEventArgs eventArgs);
}
