using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
    public sealed class TortaVelTodoObjectInitializer : TodoObjectInitializer
    {
        public TortaVelTodoObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
            : base(dateTimeInfoProvider, session)
        { }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // The base defaults run first, so the person in charge set afterwards overrides any
            // value the base gave that field.
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);

            CheckRightAndSetUserValue(coreDataObject, FieldNames.Opportunity.PersonInCharge, Session.Owner.DisplayName);
        }
    }
}
