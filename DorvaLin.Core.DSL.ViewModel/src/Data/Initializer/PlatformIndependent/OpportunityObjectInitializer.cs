/*
 * Sets defaults for a new opportunity: start date today, probability 0, and the session owner as
 * person in charge, each through a right-checked helper. The provider and session are protected so
 * that subclasses can reuse them.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Opportunity"/>.
    /// </summary>
    /// <remarks>This type can be overridden to realize system specific initialization.</remarks>
    public class OpportunityObjectInitializer : ObjectTypeInitializerBase
    {
        protected readonly IDateTimeInfoProvider DateTimeInfoProvider;
        protected readonly ISession Session;
        public OpportunityObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
        {
            DateTimeInfoProvider = dateTimeInfoProvider;
            Session = session;
        }
        /// <summary>
        /// The base defaults run first. Any of these three fields that the base step also sets
        /// therefore ends up with the value written here.
        /// </summary>
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);
            CheckRightAndSetValue(coreDataObject, (FieldName)"START_DT", DateTimeInfoProvider.Today);
            CheckRightAndSetValue(coreDataObject, (FieldName)"PROBABILITY", 0);
            CheckRightAndSetUserValue(coreDataObject, FieldNames.Opportunity.PersonInCharge, Session.Owner.DisplayName);
        }
    }
}
