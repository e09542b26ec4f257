/*
 * Creates and updates opportunity position objects. A new position starts as a bare data object,
 * is filled by derived-class hooks (empty, or from a product), and is then wrapped as a dependent
 * of its opportunity. When the product's currency differs from the opportunity's, the work is
 * deferred to the OK action of a confirmation dialog. That action zeroes the price fields and
 * switches the position to the opportunity currency. Recalculation support copies the ETag and the
 * fields chosen by the derived class into a fresh position data object.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Helpers.ModuleSpecific.Opportunity
{
    public interface IOpportunityPositionHelper : IPositionHelper<IOpportunityPositionTree>
    {
        IDependentCoreDataObject CreateNewPosition(ICoreDataObject opportunityCoreDataObject);

        IDependentCoreDataObject CreatePositionTemplateFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject);

        void CreateNewPositionFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, Action<IDependentCoreDataObject> positionCreatedCallback, decimal quantity = 1m);

        void ApplyProductToPosition(IDependentCoreDataObject opportunityPositionCoreDataObject, ICoreDataObject productCoreDataObject,
            ICoreDataObject parentOpportunity);
        
        void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject parentOpportunity);
    }

    public abstract class OpportunityPositionHelperBase : PositionHelperBase, IOpportunityPositionHelper
    {
        /// <summary>
        /// Same value as the interface's default of 1m, so callers get quantity one through either
        /// type.
        /// </summary>
        protected const decimal DefaultQuantity = decimal.One;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _definitionRepository;
        private readonly ICurrencyService _currencyService;
        private readonly IDialogManager _dialogManager;

        public override FieldName QuantityUnitField => FieldNames.OpportunityPosition.QuantityUnit;

        protected OpportunityPositionHelperBase(ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository definitionRepository, ICurrencyService currencyService, IDialogManager dialogManager)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _definitionRepository = definitionRepository;
            _currencyService = currencyService;
            _dialogManager = dialogManager;
        }

        public abstract System.Threading.Tasks.Task<IOpportunityPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects);

        /// <summary>
        /// The position is filled before it is wrapped, so derived FillNewPositionValues writes
        /// straight to the data object. The result is not added to any collection here.
        /// </summary>
        public IDependentCoreDataObject CreateNewPosition(ICoreDataObject opportunityCoreDataObject)
        {
            DataObject positionDataObject = new DataObject(ObjectTypeNames.OpportunityPosition);
            FillNewPositionValues(opportunityCoreDataObject, positionDataObject);
            return _coreDataObjectFactory.CreateDependent(opportunityCoreDataObject, positionDataObject);
        }

        /// <summary>
        /// Unlike CreateNewPositionFromProduct, this skips the currency check and does not set a
        /// quantity.
        /// </summary>
        public IDependentCoreDataObject CreatePositionTemplateFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject)
        {
            IDataObject positionDataObject = CreatePositionTemplateDataObjectFromProduct(opportunityCoreDataObject, productCoreDataObject);
            return _coreDataObjectFactory.CreateDependent(opportunityCoreDataObject, positionDataObject);
        }

        private IDataObject CreatePositionTemplateDataObjectFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject)
        {
            DataObject positionDataObject = new DataObject(ObjectTypeNames.OpportunityPosition);
            FillNewPositionFromProductValues(opportunityCoreDataObject, productCoreDataObject, positionDataObject);
            return positionDataObject;
        }

        /// <summary>
        /// The result is delivered only through positionCreatedCallback. If the currencies differ
        /// and the user cancels the dialog, no position is created and the callback is never
        /// called.
        /// </summary>
        public void CreateNewPositionFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, Action<IDependentCoreDataObject> positionCreatedCallback, decimal quantity = DefaultQuantity)
        {
            IDataObject positionDataObject = CreatePositionTemplateDataObjectFromProduct(opportunityCoreDataObject, productCoreDataObject);

            string productCurrency = productCoreDataObject[ProductObjectCurrencyNatField].GetValue<string>();
            string opportunityCurrency = opportunityCoreDataObject[CurrencyNatField].GetValue<string>();

            // For example, product "USD" with opportunity "EUR" shows the dialog. "eur" with
            // "EUR", or an empty currency on either side, goes straight to CreatePosition.
            if (CurrenciesDiffer(productCurrency, opportunityCurrency))
            {
                ShowCurrenciesDifferDialog(productCoreDataObject, new SimpleCommand(() =>
                {
                    // Prices are reset on the raw data object before wrapping, so the position is
                    // created already in the opportunity currency with zero prices.
                    ResetPriceValuesInPosition(positionDataObject, opportunityCurrency);
                    CreatePosition(positionDataObject, opportunityCoreDataObject, positionCreatedCallback, quantity);
                }));
            }
            else
            {
                CreatePosition(positionDataObject, opportunityCoreDataObject, positionCreatedCallback, quantity);
            }
        }
        
        /// <summary>
        /// Changes an existing position in place. With differing currencies, nothing changes until
        /// the dialog's OK action runs.
        /// </summary>
        public void ApplyProductToPosition(IDependentCoreDataObject opportunityPositionCoreDataObject,
            ICoreDataObject productCoreDataObject, ICoreDataObject parentOpportunity)
        {
            string productCurrency = productCoreDataObject[ProductObjectCurrencyNatField].GetValue<string>();
            string opportunityCurrency = parentOpportunity[CurrencyNatField].GetValue<string>();

            if (CurrenciesDiffer(productCurrency, opportunityCurrency))
            {
                ShowCurrenciesDifferDialog(productCoreDataObject, new SimpleCommand(() =>
                {
                    // Product values are applied first, so the following reset overwrites any
                    // product prices and currency with zeros and the opportunity currency.
                    SetPositionFromProductValues(productCoreDataObject, opportunityPositionCoreDataObject);
                    ResetPriceValuesInPosition(opportunityPositionCoreDataObject, opportunityCurrency);
                }));
            }
            else
            {
                SetPositionFromProductValues(productCoreDataObject, opportunityPositionCoreDataObject);
                // Quantity is set to one only on this branch. The dialog branch leaves the current
                // quantity as it is.
                opportunityPositionCoreDataObject[QuantityField].SetValue(decimal.One);
            }
        }
        
        /// <summary>
        /// The currency is resolved from the opportunity before the derived reset runs inside
        /// BatchChange.
        /// </summary>
        public void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject parentOpportunity)
        {
            positionCoreDataObject.BatchChange(() =>
            {
                ResetPositionFields(positionCoreDataObject, GetDefaultPositionCurrency(parentOpportunity));
            });
        }

        /// <summary>
        /// The product's KEYWORD display value is inserted into the message. The cancel action has
        /// no command, so only OK runs dialogSuccessCommand.
        /// </summary>
        private void ShowCurrenciesDifferDialog(ICoreDataObject productCoreDataObject, SimpleCommand dialogSuccessCommand)
        {
            string keyword = productCoreDataObject[(FieldName)"KEYWORD"].DisplayValue;

            string dialogMessage = string.Format(Strings.OpportunityCurrencyMissmatch, keyword);
            DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, dialogMessage)
                                                  .WithPositiveAction(Strings.DialogOkButtonText, dialogSuccessCommand)
                                                  .WithNegativeAction(Strings.DialogCancel)
                                                  .Build();
            _dialogManager.ShowDialog(dialog);
        }

        /// <summary>
        /// Unwraps the position and hands the raw data object to the abstract overload, inside the
        /// position's BatchChange.
        /// </summary>
        private void SetPositionFromProductValues(ICoreDataObject productCoreDataObject, ICoreDataObject opportunityPositionCoreDataObject)
        {
            opportunityPositionCoreDataObject.BatchChange(() =>
            {
                SetPositionFromProductValues(productCoreDataObject, opportunityPositionCoreDataObject.WrappedDataObject);
            });
        }

        private void ResetPriceValuesInPosition(ICoreDataObject opportunityPositionCoreDataObject, string opportunityCurrency)
        {
            opportunityPositionCoreDataObject.BatchChange(() => ResetPriceValuesInPosition(opportunityPositionCoreDataObject.WrappedDataObject, opportunityCurrency));
        }

        /// <summary>
        /// Zeroes the four price-related fields and sets the currency field. Each write is skipped
        /// when its field name is empty.
        /// </summary>
        private void ResetPriceValuesInPosition(IDataObject positionDataObject, string opportunityCurrency)
        {
            SetFieldValue(positionDataObject, AdjustedPriceField, decimal.Zero);
            SetFieldValue(positionDataObject, MarginalReturnAbsoluteField, decimal.Zero);
            SetFieldValue(positionDataObject, ProductPriceField, decimal.Zero);
            SetFieldValue(positionDataObject, TotalPriceField, decimal.Zero);
            SetFieldValue(positionDataObject, CurrencyNatField, opportunityCurrency);
        }

        /// <summary>
        /// An empty field name turns the write into a no-op, so abstract field names left empty are
        /// simply ignored.
        /// </summary>
        private void SetFieldValue(IDataObject dataObject, FieldName fieldName, object fieldValue)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return;
            }
            dataObject.SetField(fieldName, fieldValue);
        }

        /// <summary>
        /// Quantity is set on the wrapped object after creation. A null callback means the position
        /// is created but handed to no one.
        /// </summary>
        private void CreatePosition(IDataObject positionDataObject, ICoreDataObject opportunityCoreDataObject, Action<IDependentCoreDataObject> positionCreatedCallback, decimal quantity)
        {
            IDependentCoreDataObject positionCoreDataObject = _coreDataObjectFactory.CreateDependent(opportunityCoreDataObject, positionDataObject);
            positionCoreDataObject[QuantityField].SetValue(quantity);

            positionCreatedCallback?.Invoke(positionCoreDataObject);
        }

        /// <summary>
        /// Returns the opportunity's own currency when it is not blank. Otherwise it asks the
        /// currency service for the ISO code of the position type's currency field, evaluated
        /// against the opportunity.
        /// </summary>
        protected string GetDefaultPositionCurrency(ICoreDataObject opportunityCoreDataObject)
        {
            string opportunityCurrency = opportunityCoreDataObject[CurrencyNatField].GetValue<string>();

            if (!string.IsNullOrWhiteSpace(opportunityCurrency))
            {
                return opportunityCurrency;
            }

            IObjectTypeDefinition definition = _definitionRepository.ResolveByObjectTypeName(ObjectTypeNames.OpportunityPosition);
            FieldDefinition currencyFieldDefinition = definition.Fields[definition.CurrencyFieldName];
            return _currencyService.GetCurrencyIsoCodeForField(currencyFieldDefinition, opportunityCoreDataObject);
        }

        /// <summary>
        /// True only when both values are non-empty and differ ignoring case, so an unknown
        /// currency on either side never triggers the dialog.
        /// </summary>
        private bool CurrenciesDiffer(string productCurrency, string opportunityCurrency)
        {
            return !string.IsNullOrEmpty(productCurrency)
                   && !string.IsNullOrEmpty(opportunityCurrency)
                   && !productCurrency.Equals(opportunityCurrency, StringComparison.OrdinalIgnoreCase);
        }
        
        public IDataObject CreateRecalculationDataObject()
        {
            return new DataObject(ObjectTypeNames.OpportunityPosition);
        }

        /// <summary>
        /// Written to the recalculation object when the position's data object has no ETag.
        /// </summary>
        private const string FALLBACK_ETAG = "MDthYmM=";

        /// <summary>
        /// Fills a fresh object from CreateRecalculationDataObject. The ETag is copied first, then
        /// the derived class copies the fields it needs.
        /// </summary>
        public void ApplyValuesToRecalculationDataObject(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject)
        {
            recalculationDataObject.ETag = positionCoreDataObject.WrappedDataObject.ETag;
            if (string.IsNullOrEmpty(recalculationDataObject.ETag))
            {
                recalculationDataObject.ETag = FALLBACK_ETAG;
            }

            SetRecalculationDataObjectFields(positionCoreDataObject, recalculationDataObject);
        }

        protected abstract void SetRecalculationDataObjectFields(IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject);

        /// <summary>
        /// Copies a string field unchanged, null included, unless the field name is empty.
        /// </summary>
        protected void SetRecalculationStringField(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject, FieldName fieldName)
        {
            string fieldValue = positionCoreDataObject[fieldName].GetValue<string>();
            SetFieldValue(recalculationDataObject, fieldName, fieldValue);
        }

        /// <summary>
        /// A null position value is written as 0, so the recalculation object always gets a number
        /// for this field.
        /// </summary>
        protected void SetRecalculationDecimalField(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject, FieldName fieldName)
        {
            decimal? fieldValue = positionCoreDataObject[fieldName].GetValue<decimal?>();
            SetFieldValue(recalculationDataObject, fieldName, fieldValue ?? 0);
        }
        
        /// <summary>
        /// Called from the public ResetPositionFields inside BatchChange, with the currency already
        /// resolved.
        /// </summary>
        protected abstract void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, string currency);
        
        /// <summary>
        /// Fills a bare position before it is wrapped, so writes go to the raw data object.
        /// </summary>
        protected abstract void FillNewPositionValues(ICoreDataObject opportunityCoreDataObject, IDataObject positionDataObject);

        protected abstract void FillNewPositionFromProductValues(ICoreDataObject opportunityCoreDataObject,
            ICoreDataObject productCoreDataObject, IDataObject positionDataObject);
        
        /// <summary>
        /// Used on the unwrapped object by SetPositionFromProductValues, within the position's
        /// BatchChange.
        /// </summary>
        protected abstract void SetPositionFromProductValues(ICoreDataObject productCoreDataObject, IDataObject positionDataObject);
    }
}
