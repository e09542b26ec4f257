/*
 * Reads and writes the primary link parents, in either read-only or mutable form, and raises an
 * event when they change.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
   public interface ICorePrimaryLinkHandler
   {
      Task<ICorePrimaryLinkParents> GetParentsAsync();
      Task SetParentsAsync(ICorePrimaryLinkParents primaryLinkParents);
      Task SetParentsAsync(IMutableCorePrimaryLinkParents primaryLinkParents);

      event PrimaryLinkParentsChangedEventHandler ParentsChanged;
   }
}
