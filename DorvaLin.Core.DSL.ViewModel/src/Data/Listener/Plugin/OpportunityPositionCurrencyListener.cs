/*
 * Controls and propagates the currency of an opportunity position while it is being edited. When
 * the position is attached to its parent, group positions get a read-only currency field; for
 * other positions, a helper decides whether the field is editable, and that check is rerun
 * whenever the parent's position collection changes. A user change to the currency triggers a
 * price recalculation, and a failed recalculation rolls the value back and shows a dialog. Just
 * before saving, the currency is copied to the opportunity when the same helper check allows it.
 */
using VelreRa.Extensions;
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITYPOS", EditingOnly = true)]
    public class OpportunityPositionCurrencyListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Decides whether a position may change the opportunity currency, recalculates prices and
        /// copies the currency to the opportunity.
        /// </summary>
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IDialogManager _dialogManager;

        public OpportunityPositionCurrencyListener(IOpportunityPositionHelper opportunityPositionHelper, IDialogManager dialogManager)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// Field state is set before the change handler is attached, so setting the initial state
        /// never counts as a user edit.
        /// </summary>
        public override void OnParentSet(IDependentCoreDataObject dependentCoreDataObject)
        {
            base.OnParentSet(dependentCoreDataObject);

            UpdateCurrencyFieldStateOnCreate(dependentCoreDataObject);
            ListenToCurrencyChanges(dependentCoreDataObject);
        }

        /// <summary>
        /// The copy only runs for dependent objects; any other object passed here is saved without
        /// touching the opportunity currency.
        /// </summary>
        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            await base.OnBeforeSave(coreDataObject);

            if (coreDataObject is IDependentCoreDataObject positionCoreDataObject)
            {
                await CopyPositionCurrencyToOpportunityIfEligibleAsync(positionCoreDataObject);
            }
        }

        /// <summary>
        /// Group positions are disabled synchronously and are never rechecked; other positions
        /// start an asynchronous check that is not awaited, so their field keeps its current state
        /// until the helper answers.
        /// </summary>
        private void UpdateCurrencyFieldStateOnCreate(IDependentCoreDataObject positionCoreDataObject)
        {
            if (OpportunityPositionUtils.IsGroup(positionCoreDataObject))
            {
                SetCurrencyFieldState(positionCoreDataObject, enabled: false);
            }
            else
            {
                UpdateCurrencyFieldStateAsync(positionCoreDataObject, true).Forget();
            }
        }

        private async Task UpdateCurrencyFieldStateAsync(IDependentCoreDataObject positionCoreDataObject, bool initialUpdate)
        {
            var currencyFieldCanBeChanged = await _opportunityPositionHelper.CanPositionChangeOpportunityCurrencyAsync(positionCoreDataObject);
            SetCurrencyFieldState(positionCoreDataObject, currencyFieldCanBeChanged);

            // Only the first call subscribes; calls from the handler pass false, so each
            // collection change reruns the check without adding another subscription.
            if (initialUpdate)
            {
                // Update the currency field state again whenever the positions of the opportunity change.

                if (positionCoreDataObject.Parent != null &&
                    positionCoreDataObject.Parent.DependentObjects.TryGetDependentObjectCollection(positionCoreDataObject.ObjectType, out var dependentCoreDataObjectCollection))
                {
                    // The collection is the parent's list of sibling objects of the same type, so
                    // adding or removing any position can change whether this one may set the
                    // opportunity currency.
                    EventHandler handler = null;
                    handler = (sender, args) =>
                    {
                        UpdateCurrencyFieldStateAsync(positionCoreDataObject, false).Forget();
                    };
                    dependentCoreDataObjectCollection.CollectionChanged += handler;
                }
            }
        }

        private void SetCurrencyFieldState(IDependentCoreDataObject positionCoreDataObject, bool enabled)
        {
            positionCoreDataObject[FieldNames.Currency].InputState = enabled ? FieldInputState.Editable : FieldInputState.Disabled;
        }

        private void ListenToCurrencyChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            if (!OpportunityPositionUtils.IsGroup(positionCoreDataObject))
            {
                positionCoreDataObject[FieldNames.Currency].ValueChanged += OnCurrencyChanged;
            }
        }

        /// <summary>
        /// Batched changes are skipped, and the rollback below is made inside BatchChange, so that
        /// rollback is not picked up here as a new user edit that would start another
        /// recalculation.
        /// </summary>
        private void OnCurrencyChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (!eventArgs.Batched &&
                eventArgs.CoreDataObject is IDependentCoreDataObject positionCoreDataObject)
            {
                // The recalculation runs as a deferral of the change event instead of inline in
                // this synchronous handler.
                eventArgs.ExecuteDeferral(async () =>
                {
                    try
                    {
                        await _opportunityPositionHelper.UpdatePricesForCurrencyAsync(positionCoreDataObject);
                    }
                    catch (OpportunityPositionPriceCalculationException exception)
                    {
                        // With no old value there is nothing to roll back to, so the invalid
                        // currency stays in place and only the dialog is shown.
                        if (eventArgs.HasOldValue)
                        {
                            positionCoreDataObject.BatchChange(() => positionCoreDataObject[FieldNames.Currency].SetValue<string>(eventArgs.GetOldValue<string>()));

                            try
                            {
                                await _opportunityPositionHelper.UpdatePricesForCurrencyAsync(positionCoreDataObject);
                            }
                            catch
                            {
                                // We could not recalculate the prices for the old (former valid) currency anymore.
                                // Ignore this exception here (user has notified by the dialog below).
                            }
                        }
                        // The exception's own message is shown when it is non-empty, otherwise a
                        // generic recalculation failure text.
                        await _dialogManager.ShowDialogAsync(
                          Strings.DialogHintTitle,
                          string.IsNullOrEmpty(exception.ErrorMessageToDisplay) ? Strings.ErrorMessagePositionRecalculationFailed : exception.ErrorMessageToDisplay);
                    }
                });
            }
        }

        /// <summary>
        /// Runs the same eligibility check that drives the field state, so a position whose
        /// currency field is disabled does not push its currency to the opportunity.
        /// </summary>
        private async Task CopyPositionCurrencyToOpportunityIfEligibleAsync(IDependentCoreDataObject positionCoreDataObject)
        {
            if (await _opportunityPositionHelper.CanPositionChangeOpportunityCurrencyAsync(positionCoreDataObject))
            {
                await _opportunityPositionHelper.CopyCurrencyToOpportunityAsync(positionCoreDataObject);
            }
        }
    }
}
