/*
 * Keeps an opportunity position's product-derived values in step with its product link. When the
 * object is set, a handler is attached to the link's Changed event. Removing the product resets
 * the values at once. Other non-batched changes load the linked product and apply it through the
 * position helper inside the event's deferral. An association failure is shown to the user as a
 * hint dialog instead of propagating.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITYPOS", EditingOnly = true)]
    public class OpportunityPositionProductListener : CoreDataObjectListenerBase
    {
        readonly IOpportunityPositionHelper _opportunityPositionHelper;
        readonly IDialogManager _dialogManager;

        public OpportunityPositionProductListener(IOpportunityPositionHelper opportunityPositionHelper, IDialogManager dialogManager)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
            _dialogManager = dialogManager;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // Objects without a product link value get no handler and so never react to product
            // changes.
            var productLink = coreDataObject[FieldNames.OpportunityPosition.ProductLink].GetValue<ILinkValue>();
            if(productLink == null)
            {
                return;
            }

            productLink.Changed += OnProductLinkChanged;
        }

        void OnProductLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            if(!(coreDataObject is IDependentCoreDataObject positionCoreDataObject))
            {
                return;
            }

            // Batched link changes are ignored, so neither a reset nor a product apply happens for
            // them.
            if(eventArgs.Batched)
            {
                return;
            }

            if(eventArgs.Change == CoreLinkChange.Removed)
            {
                _opportunityPositionHelper.ResetProductValues(positionCoreDataObject);
                return;
            }

            // The handler is synchronous, so the asynchronous load and apply are passed to the
            // event's deferral rather than awaited here.
            eventArgs.ExecuteDeferral(SetProductValuesAsync);

            async Task SetProductValuesAsync()
            {
                // Loading the target sits outside the try, so only the association exception from
                // applying becomes a dialog; errors from loading propagate.
                ICoreDataObject productCoreDataObject = await eventArgs.Link.GetTargetCoreDataObjectAsync();

                try
                {
                    await _opportunityPositionHelper.ApplyProductToPositionAsync(positionCoreDataObject, productCoreDataObject);
                }
                catch (OpportunityPositionProductAssociationException e)
                {
                    // A null or empty message falls back to the generic unknown-error text.
                    await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, string.IsNullOrEmpty(e.ErrorMessageToDisplay)
                        ? Strings.ErrorMessageUnknownError
                        : e.ErrorMessageToDisplay);
                }
            }
        }
    }
}
