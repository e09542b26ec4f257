/*
 * Handles the command for creating a new opportunity position group by reusing the
 * position-creation flow of its base class. ExecuteAsync first checks whether the group can be
 * created offline. If it cannot and no server connection exists, it shows an error dialog and
 * fails without running the base flow. The two overrides give the base class a group-specific edit
 * intent id and a group-specific way to create the new object.
 */
using DorvaLin.Core.Framework.Command;
using System.Threading.Tasks;
using System.Threading;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Opportunity
{
	[HandlerForCommand("smartdesign.opportunity.new_opportunity_position_group")]
	public class NewOpportunityPositionGroupCommandHandler : NewOpportunityPositionCommandHandlerBase
	{
		private readonly IFeatureSet _featureSet;

		private readonly IDialogManager _dialogManager;

		private readonly IDeviceInfoProvider _deviceInfoProvider;

		private readonly IOpportunityPositionHelper _opportunityPositionHelper;

		protected override string PositionEditIntentId => "smartdesign.opportunity.OpenOpportunityPositionGroup";

		/// <summary>
		/// The feature set, dialog manager and device info are passed to the base and also kept in
		/// this class's own fields for the offline check.
		/// </summary>
		public NewOpportunityPositionGroupCommandHandler(IFeatureSet featureSet, DorvaLin.Core.Base.Availability.IAvailabilitySet availabilitySet, IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider, IOpportunityPositionHelper opportunityPositionHelper, IContextItemFactory contextItemFactory, ICoreDataObjectFactory coreDataObjectFactory)
            : base(featureSet, availabilitySet, dialogManager, deviceInfoProvider, contextItemFactory, coreDataObjectFactory)
		{
			this._featureSet = featureSet;
			this._dialogManager = dialogManager;
			this._deviceInfoProvider = deviceInfoProvider;
			this._opportunityPositionHelper = opportunityPositionHelper;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Both conditions must hold to block creation. Without the offline feature but with a
			// connection, creation goes on. With the offline feature, it goes on even with no
			// connection.
			if (!this._featureSet.OpportunityPositionGroupsOfflineCreate.IsAvailable && !this._deviceInfoProvider.ConnectionToTheServerAvailable)
			{
				await this._dialogManager.ShowDialogAsync(Strings.ErrorTitle, (Strings.ErrorMessageRequireInternetConnection));
				return CommandResult.Failure;
			}
			return await base.ExecuteAsync(cancellationToken);
		}

		/// <summary>
		/// Returns the helper's position-group object in place of a plain position.
		/// </summary>
		protected override IDependentCoreDataObject CreateNewPosition(ICoreDataObject coreDataObject)
		{
			return this._opportunityPositionHelper.CreateNewPositionGroup(coreDataObject);
		}
	}
}
