/*
 * Read-only sequence of primary link parents that can produce a mutable form.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
   public interface ICorePrimaryLinkParents : IEnumerable<ICorePrimaryLinkParent>
   {
      IMutableCorePrimaryLinkParents AsMutable();
   }
}
