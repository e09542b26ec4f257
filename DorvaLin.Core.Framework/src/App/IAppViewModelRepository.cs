/*
 * Looks up app view models by id and lists them, optionally for a parent group.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.App
{
   public interface IAppViewModelRepository
   {
      AppViewModel this[string appId] { get; }
      IEnumerable<AppViewModel> GetApps(string parentGroupId = null);
   }
}
