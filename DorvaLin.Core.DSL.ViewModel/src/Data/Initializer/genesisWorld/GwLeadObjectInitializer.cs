/*
 * Sets default values for a new lead by writing the current session owner's display name into both
 * the owner field and the acquire-user field. It then hands off to the base async default logic.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwLeadObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly ISession _session;

        public GwLeadObjectInitializer(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// The two user fields are written before the base call, so whatever the base
        /// SetDefaultValuesAsync does runs after them. Its task is returned as is, so callers await
        /// the base work too.
        /// </summary>
        protected override Task SetDefaultValuesAsync(
            ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            CheckRightAndSetUserValue(
                coreDataObject, FieldNames.Lead.Owner, _session.Owner.DisplayName);

            CheckRightAndSetUserValue(
                coreDataObject, FieldNames.Lead.AcquireUser, _session.Owner.DisplayName);

            return base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);
        }
    }
}
