/*
 * Concrete new-position command for opportunities. The base class runs the editability and
 * connectivity checks, clones the new position for editing when needed and navigates to the edit
 * form. This class supplies two things: the intent id that opens the position edit form, and the
 * creation of the position itself, which is delegated to IOpportunityPositionHelper. Every other
 * dependency only passes through to the base constructor.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Opportunity
{
    [HandlerForCommand("smartdesign.opportunity.new_opportunity_position")]
    public class NewOpportunityPositionCommandHandler : NewOpportunityPositionCommandHandlerBase
    {
        #region Fields

        /// <summary>
        /// Holds the only service this subclass uses itself; it is used to create the position for
        /// the opportunity.
        /// </summary>
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;

        #endregion

        #region Constructors

        /// <Inheritdoc />
        public NewOpportunityPositionCommandHandler(IFeatureSet featureSet,
                                                    IAvailabilitySet availabilitySet,
                                                    IDialogManager dialogManager,
                                                    IDeviceInfoProvider deviceInfoProvider,
                                                    IOpportunityPositionHelper opportunityPositionHelper,
                                                    IContextItemFactory contextItemFactory,
                                                    ICoreDataObjectFactory coreDataObjectFactory)
                : base(featureSet, availabilitySet, dialogManager, deviceInfoProvider, contextItemFactory, coreDataObjectFactory)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
        }

        #endregion

        #region Properties

        /// <Inheritdoc />
        protected override string PositionEditIntentId => "smartdesign.opportunity.OpenOpportunityPosition";

        #endregion

        #region Methods

        /// <Inheritdoc />
        protected override IDependentCoreDataObject CreateNewPosition(ICoreDataObject coreDataObject)
        {
            // The helper may return a position that is not an editing object; in that case the
            // base class clones it for editing before navigating.
            return _opportunityPositionHelper.CreateNewPosition(coreDataObject);
        }

        #endregion
    }
}
