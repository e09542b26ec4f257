/*
 * For opportunity positions being edited, recomputes prices through the position helper whenever
 * quantity, product price, adjusted price or either discount field changes, unless the session
 * settings disable opportunity calculation. OnCreate subscribes one shared handler to each of
 * those fields and disables input on the total price field. The handler skips batched changes and
 * group positions, captures the field's old value, and runs the recalculation inside the event's
 * deferral. On failure it shows a dialog offering Retry and Cancel, or only OK. Unless the user
 * retries, the changed field is set back to its old value inside a batch change.
 */
using System;
using System.Threading.Tasks;

using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;

using System.Diagnostics;

using VelreRa.Extensions;

using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITYPOS", EditingOnly = true)]
    public class OpportunityPositionServerSideDiscountCalculationListener : CoreDataObjectListenerBase
    {
        public OpportunityPositionServerSideDiscountCalculationListener(
            IOpportunityPositionHelper opportunityPositionHelper,
            IDialogManager dialogManager,
            ISession session)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
            _dialogManager = dialogManager;
            _session = session;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            // The null-conditional with `?? false` makes a missing Opportunity settings section
            // count as calculation enabled.
            if (!(_session.Settings.Opportunity?.DisableOpportunityCalculation ?? false))
            {
                if (coreDataObject is IDependentCoreDataObject positionCoreDataObject)
                {
                    ListenToFieldChanges(positionCoreDataObject, _opportunityPositionHelper.QuantityField);
                    ListenToFieldChanges(positionCoreDataObject, _opportunityPositionHelper.ProductPriceField);
                    ListenToFieldChanges(positionCoreDataObject, _opportunityPositionHelper.AdjustedPriceField);
                    ListenToFieldChanges(positionCoreDataObject, _opportunityPositionHelper.DiscountAbsoluteField);
                    ListenToFieldChanges(positionCoreDataObject, _opportunityPositionHelper.DiscountRelativeField);
                    positionCoreDataObject[_opportunityPositionHelper.TotalPriceField].InputState = FieldInputState.Disabled;
                }
            }
        }

        private void ListenToFieldChanges(IDependentCoreDataObject positionCoreDataObject, LorleRix.DomainEntity.FieldName fieldName)
        {
            // A helper that leaves one of the five field names empty gets no subscription for that
            // field.
            if (string.IsNullOrEmpty(fieldName))
            {
                return;
            }

            positionCoreDataObject[fieldName].ValueChanged += OnFieldValueChanged;
        }

        private void OnFieldValueChanged(
            object sender,
            ValueChangedEventArgs eventArgs)
        {
            // Batched changes are skipped, and the rollback further down is also made inside
            // BatchChange.
            if (eventArgs.Batched)
            {
                return;
            }

            var positionCoreDataObject = eventArgs.CoreDataObject as IDependentCoreDataObject;
            // Without an old value there would be nothing to restore on failure, so such changes
            // are not recalculated at all.
            if (positionCoreDataObject == null || positionCoreDataObject.IsGroup() || !eventArgs.HasOldValue)
            {
                return;
            }

            // The old value is captured before the deferral runs. It is read as `decimal?` for all
            // five fields, passed to the helper, and written back on rollback.
            var oldValue = eventArgs.GetOldValue<decimal?>();
            eventArgs.ExecuteDeferral(async () =>
            {
                while (true)
                {
                    // The exception is captured here so that the dialog and the retry decision run
                    // after the try block rather than inside the catch.
                    Exception exception = null;
                    try
                    {
                        await RecalculateAsync(positionCoreDataObject, eventArgs.FieldName, oldValue).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }

                    if (exception != null)
                    {
                        // The specific message from a calculation exception is used only when it
                        // is non-empty; every other case falls back to the generic
                        // recalculation-failed text.
                        var message = (exception as OpportunityPositionPriceCalculationException)?.ErrorMessageToDisplay;
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Strings.ErrorMessagePositionRecalculationFailed;
                        }

                        // Any exception other than OpportunityPositionPriceCalculationException
                        // counts as retriable. That type counts only when its Retriable flag is
                        // set. For example, a timeout gives Retry/Cancel, while a calculation
                        // exception with Retriable false gives only OK.
                        var retriable = !(exception is OpportunityPositionPriceCalculationException) || ((OpportunityPositionPriceCalculationException)exception).Retriable;

                        var dialogBuilder = DialogBuilder
                            .CreateDialog(Strings.DialogHintTitle, message);
                        if (retriable)
                        {
                            dialogBuilder
                                .WithPositiveAction(Strings.DialogRetry)
                                .WithNegativeAction(Strings.DialogCancel);
                        }
                        else
                        {
                            dialogBuilder.WithPositiveAction(Strings.DialogOkButtonText);
                        }

                        var messageDialogViewModel = dialogBuilder.Build();

                        var dialogResult = await _dialogManager.ShowDialogAsync(messageDialogViewModel)
                            .ConfigureAwait(false);
                        // Positive is the positive action, which means Retry only when the
                        // dialog was built as retriable.
                        if (retriable && dialogResult == DialogResult.Positive)
                        {
                            Debug.WriteLine(
                                $"User requested to retry the server side position calculation. position.gguid = {positionCoreDataObject.GGUID}");
                            // Runs RecalculateAsync again with the same field name and captured
                            // old value.
                            continue;
                        }

                        // Cancel, OK or any other result restores the value from before the edit,
                        // so a failed recalculation leaves the field as it was.
                        positionCoreDataObject.BatchChange(() => positionCoreDataObject[eventArgs.FieldName].SetValue(oldValue));
                    }

                    // Reached after a successful recalculation or after the rollback; both end the
                    // loop.
                    break;
                }
            });
        }

        private async Task RecalculateAsync(
            IDependentCoreDataObject positionCoreDataObject,
            LorleRix.DomainEntity.FieldName changedFieldName,
            decimal? oldValue)
        {
            await _opportunityPositionHelper.RecalculatePricesAsync(positionCoreDataObject, changedFieldName, oldValue).ConfigureAwait(false);
        }

        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IDialogManager _dialogManager;
        private readonly ISession _session;
    }
}
