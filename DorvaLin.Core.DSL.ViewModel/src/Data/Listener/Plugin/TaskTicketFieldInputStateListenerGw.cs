using System.Collections.Generic;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

#pragma warning disable 1591 
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{

    /// <summary>
    /// Implements <see cref="CoreDataObjectListenerBase"/> for the event handling of type listener
    /// <see cref="CoreDataObjectListenerAttribute"/> on the entity object TASK.
    /// </summary>
    [CoreDataObjectListener("TASK", Backend = XrmBackend.Gw, EditingOnly = true)]
    public sealed class TaskTicketFieldInputStateListenerGw : CoreDataObjectListenerBase
    {
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskTicketFieldInputStateListenerGw"/> class.
        /// </summary>
        /// <param name="serverFeatureSet">The server feature set.</param>
        /// <param name="deviceInfoProvider">The device info provider.</param>
        public TaskTicketFieldInputStateListenerGw(IServerFeatureSet serverFeatureSet, IDeviceInfoProvider deviceInfoProvider)
        {
            _serverFeatureSet = serverFeatureSet;
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// <para lang="de">
        /// Wird ausgeführt, wenn ein Datenobjekt initial oder nach dem Bearbeiten
        /// durch ein <see cref="ICoreDataObjectSet{ICoreDataObject}"/> gesetzt wird.
        /// </para>
        /// <para lang="en">
        /// Methode what is executed when a data object is set initial or after edit
        /// as <see cref="ICoreDataObjectSet{ICoreDataObject}"/>.
        /// </para>
        /// </summary>
        /// <param name="coreDataObject">
        /// <para lang="de">Datenobjekt.</para>
        /// <para lang="en">The data object.</para>
        /// </param>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // Only tasks whose ticket flag is exactly true are affected; a null or false flag
            // leaves every field's input state unchanged.
            if(coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>() != true)
                return;
            // The field list is re-evaluated on every call, so connectivity and feature
            // availability are checked again each time a data object is set rather than once per
            // listener.
            foreach (var disabledTicketFieldName in GetDisabledTicketFields())
                coreDataObject[disabledTicketFieldName].InputState = FieldInputState.Disabled;
        }

        /// <summary>
        /// Gets the disabled ticket field names.
        /// </summary>
        /// <returns>Enumeration of the disabled ticket field names</returns>
        private IEnumerable<FieldName> GetDisabledTicketFields()
        {
            // Fields are disabled when the device is offline or either ticket server feature is
            // unavailable; only when all three conditions hold does the enumeration yield nothing,
            // so the fields keep whatever input state they already had.
            if(!_deviceInfoProvider.ConnectionToTheServerAvailable
               || !_serverFeatureSet.TicketServiceAgreementSearch.IsAvailable
               || !_serverFeatureSet.TicketHotlineTimesCalculationEndpoint.IsAvailable)
            {
                // These are the fields locked while the ticket features cannot be used, covering
                // section, version, the customer, submitter, agreement and product links, the
                // start and end dates, and the priority.
                yield return FieldNames.Task.Section;
                yield return FieldNames.Task.Version;
                yield return FieldNames.Task.CustomerLink;
                yield return FieldNames.Task.SubmitterLink;
                yield return FieldNames.Task.ServiceAgreementLink;
                yield return FieldNames.Task.ProductUseLink;
                yield return FieldNames.Task.ProductLink;
                yield return FieldNames.Task.Start;
                yield return FieldNames.Task.End;
                yield return FieldNames.Task.Priority;
            }
        }
    }
}

#pragma warning restore 1591 
