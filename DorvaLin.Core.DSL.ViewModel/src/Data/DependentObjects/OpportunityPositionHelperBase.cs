/*
 * Creates and maintains opportunity positions (line items) under a parent opportunity. It creates
 * empty positions and groups, links a product and its prices, keeps currencies in line between
 * positions, products and the opportunity, and recalculates prices through the backend. Every
 * creation path goes through CreateEmptyPosition, which lets the subclass fill default fields
 * before the object is wrapped as a dependent of the opportunity. Applying a product clears the
 * relative discount, takes prices directly or looks them up by currency, then sets the quantity
 * and recalculates, restoring any earlier positive discount with a second recalculation.
 * Subclasses supply the field mappings through the abstract members, and price-loading failures
 * are rewrapped into exceptions that carry a message for display.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    /// <summary>
    /// Subclasses decide which fields hold the product link, prices and recalculation inputs. This
    /// base class holds the ordering, currency and error-mapping rules they share.
    /// </summary>
    public abstract class OpportunityPositionHelperBase : PositionHelperBase, IOpportunityPositionHelper
    {
        #region Fields and constants

        /// <summary>
        /// Used only on the failure paths of the price lookup and the recalculation.
        /// Missing-connection errors are rethrown without being logged.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<OpportunityPositionHelperBase>();
        /// <summary>
        /// Quantity applied when a caller gives none. The public ApplyProductToPositionAsync
        /// overload always passes this value, so it overwrites any quantity the position already
        /// had.
        /// </summary>
        protected const decimal DefaultQuantity = 1;

        /// <summary>
        /// Read for the opportunity settings ProductsUseMultiCurrency and
        /// DisableOpportunityCalculation. When the opportunity settings are missing, both count as
        /// off.
        /// </summary>
        protected readonly ISession Session;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IBackend _backend;
        /// <summary>
        /// Checked before each foreign-currency price lookup. When the product prices endpoint is
        /// unavailable, the lookup returns zero prices without calling the backend.
        /// </summary>
        private readonly IServerFeatureSet _serverFeatureSet;

        #endregion


        #region Exceptions

        /// <summary>
        /// Carries a message for display from a price lookup. Every caller in this class catches it
        /// and rethrows it as either a product association exception or a price calculation
        /// exception, copying the message.
        /// </summary>
        private class OpportunityPositionPriceLoadingException : Exception
        {
            /// <summary>
            /// Set by the code that throws the exception, then copied unchanged into the outer
            /// exception's ErrorMessageToDisplay.
            /// </summary>
            public string ErrorMessageToDisplay { get; set; }

            public OpportunityPositionPriceLoadingException(Exception innerException)
                : base("Failed to load product price.", innerException) { }
        }

        #endregion


        #region Constructors

        protected OpportunityPositionHelperBase(
            ISession session,
            ICoreDataObjectFactory coreDataObjectFactory,
            IBackend backend,
            IServerFeatureSet serverFeatureSet)
        {
            Session = session;
            _coreDataObjectFactory = coreDataObjectFactory;
            _backend = backend;
            _serverFeatureSet = serverFeatureSet;
        }

        #endregion


        #region Abstract methods and properties

        public abstract Task<IOpportunityPositionTree> CreatePositionTreeAsync(
            ICoreDependentObjects dependentObjects);

        /// <summary>
        /// Fills default fields on a raw data object that has not yet been wrapped. isGroup is true
        /// only for CreateNewPositionGroup.
        /// </summary>
        protected abstract void PopulateEmptyPositionFields(
            IDataObject positionDataObject,
            ICoreDataObject opportunityCoreDataObject,
            bool isGroup);

        /// <summary>
        /// Writes the fields that link the position to the product; the base class calls it before
        /// any price fields are touched.
        /// </summary>
        protected abstract void PopulateProductAssociationFields(
            IDependentCoreDataObject positionCoreDataObject,
            ICoreDataObject productCoreDataObject);

        /// <summary>
        /// Copies the product's own prices unchanged. It is called only when currencies match, or
        /// when the position is about to take the product's currency.
        /// </summary>
        protected abstract void PopulatePriceFieldsFromProduct(
            IDependentCoreDataObject positionCoreDataObject,
            ICoreDataObject productCoreDataObject);

        /// <summary>
        /// Writes prices from a currency lookup. Both values are always non-null when called from
        /// this class, with 0 standing in for a missing price.
        /// </summary>
        protected abstract void PopulatePriceFields(
            IDependentCoreDataObject positionCoreDataObject,
            decimal? productPrice,
            decimal? purchasePrice);

        protected abstract void ResetProductAssociationFields(
            IDependentCoreDataObject positionCoreDataObject);

        /// <summary>
        /// Used by ResetProductValues, and when a differing-currency product cannot be priced in
        /// the position's currency.
        /// </summary>
        protected abstract void ResetPriceFields(
            IDependentCoreDataObject positionCoreDataObject);

        /// <summary>
        /// Fields held read-only for the whole of RecalculatePricesAsync, including the backend
        /// call.
        /// </summary>
        protected abstract System.Collections.Generic.IEnumerable<FieldName> RecalculationReadonlyFieldNames { get; }

        /// <summary>
        /// Copies the position's inputs into the recalculation object. SetRecalculationStringField
        /// and SetRecalculationDecimalField are available for this.
        /// </summary>
        protected abstract void SetRecalculationDataObjectFields(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject);

        /// <summary>
        /// Reads server results back into the position inside a batch. CopyRecalculatedFieldValue
        /// handles numeric type conversion.
        /// </summary>
        protected abstract void CopyRecalculatedFieldValues(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject);


        #endregion


        #region PositionHelperBase

        public override FieldName QuantityUnitField => FieldNames.OpportunityPosition.QuantityUnit;

        #endregion


        #region IOpportunityPositionHelper - Creating positions

        /// <summary>
        /// Shared creation path for positions, groups, templates and product positions.
        /// </summary>
        private IDependentCoreDataObject CreateEmptyPosition(
            ICoreDataObject opportunityCoreDataObject,
            bool isGroup)
        {
            // Since the lorlerix data object framework lacks support for template creation, we create an empty data object and then set fields on the object ourselves.
            var positionDataObject = new DataObject(ObjectTypeNames.OpportunityPosition);
            // Fields are filled on the raw data object before it is wrapped, so the values are
            // already present when the dependent object is created.
            PopulateEmptyPositionFields(positionDataObject, opportunityCoreDataObject, isGroup);
            return _coreDataObjectFactory.CreateDependent(opportunityCoreDataObject, positionDataObject, true);
        }

        #endregion


        #region IOpportunityPositionHelper - Creating positions from product

        public IDependentCoreDataObject CreateNewPosition(
            ICoreDataObject opportunityCoreDataObject)
        {
            return CreateEmptyPosition(opportunityCoreDataObject, false);
        }

        public IDependentCoreDataObject CreateNewPositionGroup(
            ICoreDataObject opportunityCoreDataObject)
        {
            return CreateEmptyPosition(opportunityCoreDataObject, true);
        }

        /// <summary>
        /// Template variant: it copies prices straight from the product and adopts the product's
        /// currency, whatever the opportunity's currency is. There is no backend call, no quantity
        /// and no recalculation, which is why it is synchronous.
        /// </summary>
        public IDependentCoreDataObject CreatePositionTemplateFromProduct(
            ICoreDataObject opportunityCoreDataObject,
            ICoreDataObject productCoreDataObject)
        {
            var positionCoreDataObject = CreateEmptyPosition(opportunityCoreDataObject, false);
            // The link, prices and currency are written as one batch.
            positionCoreDataObject.BatchChange(() =>
            {
                PopulateProductAssociationFields(positionCoreDataObject, productCoreDataObject);
                PopulatePriceFieldsFromProduct(positionCoreDataObject, productCoreDataObject);
                SetCurrency(positionCoreDataObject, GetCurrency(productCoreDataObject));
            });
            return positionCoreDataObject;
        }

        /// <summary>
        /// Unlike the template, this runs the full apply, including the currency handling, the
        /// quantity and the server recalculation.
        /// </summary>
        public async Task<IDependentCoreDataObject> CreateNewPositionFromProductAsync(
            ICoreDataObject opportunityCoreDataObject,
            ICoreDataObject productCoreDataObject,
            decimal quantity = DefaultQuantity)
        {
            var positionCoreDataObject = CreateEmptyPosition(opportunityCoreDataObject, false);
            await ApplyProductToPositionAsync(positionCoreDataObject, productCoreDataObject, quantity);
            return positionCoreDataObject;
        }

        #endregion


        #region IOpportunityPositionHelper - Applying product pricing to positions

        public async Task ApplyProductToPositionAsync(
            IDependentCoreDataObject positionCoreDataObject,
            ICoreDataObject productCoreDataObject)
        {
            await ApplyProductToPositionAsync(positionCoreDataObject, productCoreDataObject, DefaultQuantity);
        }

        /// <summary>
        /// Worked example: a position with a 10% discount gets a new product. The discount becomes
        /// 0, prices are taken, the quantity is set to 1 and recalculated from an old value of 0,
        /// then the discount is set back to 10 and recalculated from 0.
        /// </summary>
        private async Task ApplyProductToPositionAsync(
            IDependentCoreDataObject positionCoreDataObject,
            ICoreDataObject productCoreDataObject,
            decimal quantity)
        {
            // Changing position products may cause a re-calculation of all depending price values.
            // In such a case, applying the quantity change can cause unwanted side-effects, e.g. when the position contains discounts. Therefore, we
            // apply the quantity only after setting the product.
            decimal existingRebate = positionCoreDataObject[DiscountRelativeField].GetValue<decimal?>() ?? 0.0m;

            await positionCoreDataObject.BatchChangeAsync(async () =>
            {
                PopulateProductAssociationFields(positionCoreDataObject, productCoreDataObject);
                // The discount is zeroed before prices and quantity change. Only a positive
                // earlier discount is restored later, so a zero or negative one stays at 0.
                positionCoreDataObject[DiscountRelativeField].SetValue<decimal?>(0);

                // CurrenciesMatch treats a missing currency on either side as a match, so a
                // position without a currency takes the product's prices directly.
                if (CurrenciesMatch(GetCurrency(positionCoreDataObject), GetCurrency(productCoreDataObject)))
                {
                    PopulatePriceFieldsFromProduct(positionCoreDataObject, productCoreDataObject);
                }
                else
                {
                    await ApplyProductWithDifferingCurrencyToPositionAsync(positionCoreDataObject, productCoreDataObject);
                }

                try
                {
                    positionCoreDataObject[QuantityField].SetValue<decimal?>(quantity);
                    // The old value passed is 0, not the earlier quantity, so the backend sees the
                    // quantity as changed from 0.
                    await RecalculatePricesAsync(positionCoreDataObject, QuantityField, 0.0m);

                    if (existingRebate > 0.0m)
                    {
                        positionCoreDataObject[DiscountRelativeField].SetValue<decimal?>(existingRebate);
                        await RecalculatePricesAsync(positionCoreDataObject, DiscountRelativeField, 0.0m);
                    }
                }
                catch (OpportunityPositionPriceCalculationException e)
                {
                    string errorMessageToDisplay = Strings.ErrorMessagePositionRecalculationFailed;
                    if (!string.IsNullOrEmpty(e.ErrorMessageToDisplay))
                    {
                        errorMessageToDisplay += Environment.NewLine + Environment.NewLine + e.ErrorMessageToDisplay;
                    }
                    throw new OpportunityPositionProductAssociationException(e)
                    {
                        ErrorMessageToDisplay = errorMessageToDisplay
                    };
                }
            });
        }

        /// <summary>
        /// The link and price resets run in one batch; currency and quantity are left untouched.
        /// </summary>
        public void ResetProductValues(IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject.BatchChange(() =>
            {
                ResetProductAssociationFields(positionCoreDataObject);
                ResetPriceFields(positionCoreDataObject);
            });
        }

        #endregion


        #region IOpportunityPositionHelper - Opportunity currency handling

        /// <summary>
        /// True only for an item (not a group) whose parent opportunity is being edited and has no
        /// other item positions. Groups are ignored: an opportunity holding this position and one
        /// group gives true, while a second item position gives false.
        /// </summary>
        public async Task<bool> CanPositionChangeOpportunityCurrencyAsync(
            IDependentCoreDataObject positionCoreDataObject)
        {
            if (DorvaLin.Core.DSL.ViewModel.Data.Util.OpportunityPositionUtils.IsGroup(positionCoreDataObject))
            {
                return false;
            }

            var opportunityCoreDataObject = positionCoreDataObject.Parent;
            if (opportunityCoreDataObject == null ||
                !opportunityCoreDataObject.IsEditingObject ||
                !opportunityCoreDataObject.DependentObjects.TryGetDependentObjectCollection(positionCoreDataObject.ObjectType, out var dependentPositions))
            {
                return false;
            }

            // Loads the collection first so positions not yet loaded are counted too.
            await dependentPositions.EnsureLoadedAsync();
            return !dependentPositions.GetObjects(false).Any(position =>
                !DorvaLin.Core.DSL.ViewModel.Data.Util.OpportunityPositionUtils.IsGroup(position) && !position.IsEquivalentTo(positionCoreDataObject));
        }

        /// <summary>
        /// Returns early when the position has no currency or the opportunity is not being edited.
        /// The opportunity's currency is set even when the position collection cannot be found.
        /// </summary>
        public async Task CopyCurrencyToOpportunityAsync(
            IDependentCoreDataObject positionCoreDataObject)
        {
            string currency = GetCurrency(positionCoreDataObject);
            if (string.IsNullOrEmpty(currency))
            {
                return;
            }

            var opportunityCoreDataObject = positionCoreDataObject.Parent;
            if (opportunityCoreDataObject == null ||
                !opportunityCoreDataObject.IsEditingObject)
            {
                return;
            }

            opportunityCoreDataObject.BatchChange(() => SetCurrency(opportunityCoreDataObject, currency));

            if (!opportunityCoreDataObject.DependentObjects.TryGetDependentObjectCollection(positionCoreDataObject.ObjectType, out var dependentPositions))
            {
                return;
            }

            await dependentPositions.EnsureLoadedAsync();

            // Only group positions take the new currency; item positions in the collection keep
            // theirs.
            foreach (var otherPositionCoreDataObject in dependentPositions.GetObjects(false))
            {
                if (DorvaLin.Core.DSL.ViewModel.Data.Util.OpportunityPositionUtils.IsGroup(otherPositionCoreDataObject))
                {
                    otherPositionCoreDataObject.BatchChange(() => SetCurrency(otherPositionCoreDataObject, currency));
                }
            }
        }

        /// <summary>
        /// Re-prices an existing position in its current currency, only when multi-currency
        /// products are enabled. Each missing piece (product link, link target, product) makes it
        /// return without changes.
        /// </summary>
        public async Task UpdatePricesForCurrencyAsync(
            IDependentCoreDataObject positionCoreDataObject)
        {
            if (!(Session.Settings.Opportunity?.ProductsUseMultiCurrency ?? false))
            {
                return;
            }

            var productLink = positionCoreDataObject[FieldNames.OpportunityPosition.ProductLink].GetValue<ILinkValue>();
            if (productLink == null)
            {
                return;
            }

            // Product price and adjusted price stay read-only for the lookup and the repricing.
            // The scope is released on every exit, including the early returns and exceptions.
            using (positionCoreDataObject.MakeFieldsReadonly(new FieldName[]
            {
                ProductPriceField,
                AdjustedPriceField
            }))
            {
                var link = await productLink.GetLinkAsync();
                if (link == null)
                {
                    return;
                }

                var productCoreDataObject = await link.GetTargetCoreDataObjectAsync();
                if (productCoreDataObject == null)
                {
                    return;
                }

                var currency = GetCurrency(positionCoreDataObject);

                (decimal productPrice, decimal purchasePrice) priceInCurrency;
                try
                {
                    priceInCurrency = await GetProductPriceInCurrencyAsync(productCoreDataObject, currency);
                }
                catch (OpportunityPositionPriceLoadingException e)
                {
                    throw new OpportunityPositionPriceCalculationException(e)
                    {
                        ErrorMessageToDisplay = e.ErrorMessageToDisplay
                    };
                }

                await positionCoreDataObject.BatchChangeAsync(async () =>
                {
                    // Unlike a product change, the discount is not cleared. It is captured before
                    // repricing, then written back and recalculated a second time only if it is
                    // positive.
                    decimal existingRebate = positionCoreDataObject[DiscountRelativeField].GetValue<decimal?>() ?? 0.0m;

                    // Item1 is the product price and Item2 the purchase price of the looked-up
                    // tuple.
                    PopulatePriceFields(positionCoreDataObject, priceInCurrency.Item1, priceInCurrency.Item2);
                    await RecalculatePricesAsync(positionCoreDataObject, QuantityField, 0.0m);

                    if (existingRebate > 0.0m)
                    {
                        positionCoreDataObject[DiscountRelativeField].SetValue<decimal?>(existingRebate);
                        await RecalculatePricesAsync(positionCoreDataObject, DiscountRelativeField, 0.0m);
                    }
                });
            }
        }

        /// <summary>
        /// Has three outcomes. With multi-currency on, prices are looked up in the position's
        /// currency, giving 0 when none is found. With it off, the position takes the product's
        /// prices and currency if CanPositionChangeOpportunityCurrencyAsync allows it, and
        /// otherwise its prices are reset. The opportunity's own currency is not changed here.
        /// </summary>
        private async Task ApplyProductWithDifferingCurrencyToPositionAsync(
            IDependentCoreDataObject positionCoreDataObject,
            ICoreDataObject productCoreDataObject)
        {
            try
            {
                if (Session.Settings.Opportunity?.ProductsUseMultiCurrency ?? false)
                {
                    // Try to adopt product prices in the position's currency.
                    string positionCurrency = GetCurrency(positionCoreDataObject);

                    var priceInPositionCurrency = await GetProductPriceInCurrencyAsync(productCoreDataObject, positionCurrency);
                    PopulatePriceFields(positionCoreDataObject,
                        priceInPositionCurrency.Item1, priceInPositionCurrency.Item2);
                }
                else
                {
                    // Try to change the position's currency.
                    bool canPositionChangeOpportunityCurrency = await CanPositionChangeOpportunityCurrencyAsync(positionCoreDataObject);
                    if (canPositionChangeOpportunityCurrency)
                    {
                        PopulatePriceFieldsFromProduct(positionCoreDataObject, productCoreDataObject);
                        SetCurrency(positionCoreDataObject, GetCurrency(productCoreDataObject));
                    }
                    else
                    {
                        ResetPriceFields(positionCoreDataObject);
                    }
                }
            }
            catch (OpportunityPositionPriceLoadingException e)
            {
                throw new OpportunityPositionProductAssociationException(e)
                {
                    ErrorMessageToDisplay = e.ErrorMessageToDisplay
                };
            }
        }

        /// <summary>
        /// When either currency is empty or both are equal, the product's own price fields are
        /// read, with missing values as 0. Any other currency goes to the backend's product price
        /// list.
        /// </summary>
        private async Task<(decimal productPrice, decimal purchasePrice)> GetProductPriceInCurrencyAsync(
            ICoreDataObject productCoreDataObject,
            string currency)
        {
            string productCurrency = GetCurrency(productCoreDataObject);
            if (CurrenciesMatch(productCurrency, currency))
            {
                decimal price = productCoreDataObject[FieldNames.Product.Price].GetValue<decimal?>() ?? 0.0m;
                decimal purchasePrice = productCoreDataObject[FieldNames.Product.PurchasePrice].GetValue<decimal?>() ?? 0.0m;
                return (price, purchasePrice);
            }
            else
            {
                return await GetProductAdditionalPriceAsync(productCoreDataObject, currency);
            }
        }

        /// <summary>
        /// Returns (0, 0) without a call when the endpoint is unavailable. The first price entry
        /// whose currency matches wins; an entry without a currency also matches. When nothing
        /// matches, both prices are 0.
        /// </summary>
        private async Task<(decimal productPrice, decimal purchasePrice)> GetProductAdditionalPriceAsync(
            ICoreDataObject productCoreDataObject,
            string currency)
        {
            if (!_serverFeatureSet.ProductPricesEndpoint.IsAvailable)
            {
                return (0.0m, 0.0m);
            }

            try
            {
                // Requests the product's currency prices with the arguments 1 and 1000; only the
                // returned Objects are searched.
                var productPrices = await _backend.GetProductPrices(productCoreDataObject.GGUID, 1, 1000);
                var productPrice = productPrices.Objects.FirstOrDefault(price =>
                    CurrenciesMatch(price.GetField<string>(FieldNames.ProductCurrency.Currency), currency));

                decimal price = productPrice?.GetField<decimal?>(FieldNames.ProductCurrency.Price) ?? 0.0m;
                decimal purchasePrice = productPrice?.GetField<decimal?>(FieldNames.ProductCurrency.PurchasePrice) ?? 0.0m;
                return (price, purchasePrice);
            }
            catch (NoConnectionException e)
            {
                throw new OpportunityPositionPriceLoadingException(e)
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageRequireInternetConnection
                };
            }
            catch (Exception e)
            {
                Logger.Error("Applying product to opportunity position failed.", e);
                throw new OpportunityPositionPriceLoadingException(e)
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageUnknownError
                };
            }
        }

        /// <summary>
        /// A null or empty value on either side counts as a match; otherwise the comparison is
        /// ordinal and ignores case. For example, "eur" and "EUR" match, null and "USD" match, and
        /// "EUR" and "USD" do not.
        /// </summary>
        private bool CurrenciesMatch(string currency1, string currency2)
        {
            return string.IsNullOrEmpty(currency1) || string.IsNullOrEmpty(currency2) ||
                string.Equals(currency1, currency2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A null object yields null, which CurrenciesMatch then treats as matching any currency.
        /// </summary>
        protected string GetCurrency(
            ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return null;
            }
            return coreDataObject[FieldNames.Currency].GetValue<string>();
        }

        protected void SetCurrency(
            ICoreDataObject coreDataObject,
            string currency)
        {
            coreDataObject[FieldNames.Currency].SetValue(currency);
        }

        #endregion


        #region IOpportunityPositionHelper - Recalculation

        /// <summary>
        /// Sends a copy of the position to the backend, with the changed field set back to its old
        /// value and the new value passed separately, then copies the result back. No connection
        /// gives a retriable error; an offline server error is not retriable and prefers the
        /// server's message; anything else is retriable with the generic message.
        /// </summary>
        public async Task RecalculatePricesAsync(
            IDependentCoreDataObject positionCoreDataObject,
            FieldName changedFieldName,
            decimal? oldFieldValue)
        {
            // When calculation is turned off in the settings, the field values stay exactly as
            // entered and no server call is made. Like the multi-currency check, missing
            // opportunity settings count as the setting being off.
            if (Session.Settings.Opportunity?.DisableOpportunityCalculation ?? false)
            {
                return;
            }

            // The subclass's fields stay read-only until the using block exits, including when an
            // exception is thrown.
            using (positionCoreDataObject.MakeFieldsReadonly(RecalculationReadonlyFieldNames))
            {
                try
                {
                    // The new value is read before the copy is built, with null becoming 0.
                    decimal newValue = positionCoreDataObject[changedFieldName].GetValue<decimal?>() ?? 0.0m;

                    var recalculationDataObject = CreateRecalculationDataObject();
                    ApplyValuesToRecalculationDataObject(positionCoreDataObject, recalculationDataObject);
                    // Overwrites the value copied by the subclass. For example, a quantity changed
                    // from 2 to 5 gives the copy 2 and a newValue of 5.
                    recalculationDataObject.SetField(changedFieldName, oldFieldValue);

                    // When the position has no parent, no customer value is read and the
                    // null-conditional result is passed on.
                    var customerGuid = positionCoreDataObject.Parent?[FieldNames.Opportunity.CustomerGuid].GetValue<GUID>();

                    var recalculatedPositionObject = await RecalculatePositionValuesAsync(
                        recalculationDataObject, customerGuid, changedFieldName, newValue);
                    // When the backend returns no object, the position keeps its values.
                    if (recalculatedPositionObject != null)
                    {
                        positionCoreDataObject.BatchChange(() =>
                        {
                            CopyRecalculatedFieldValues(positionCoreDataObject, recalculatedPositionObject);
                        });
                    }
                }
                catch (NoConnectionException e)
                {
                    throw new OpportunityPositionPriceCalculationException(e)
                    {
                        ErrorMessageToDisplay = Strings.ErrorMessageRequireInternetConnection,
                        Retriable = true
                    };
                }
                catch (OfflineInternalServerException e)
                {
                    Logger.Error("Opportunity position offline recalculation failed.", e);
                    throw new OpportunityPositionPriceCalculationException(e)
                    {
                        ErrorMessageToDisplay = e.ErrorMessageToDisplay ?? Strings.OfflineProductPositionCalculationErrorMessage,
                        Retriable = false
                    };
                }
                catch (Exception e)
                {
                    Logger.Error("Opportunity position recalculation failed.", e);
                    throw new OpportunityPositionPriceCalculationException(e)
                    {
                        ErrorMessageToDisplay = Strings.ErrorMessagePositionRecalculationFailed,
                        Retriable = true
                    };
                }
            }
        }

        public IDataObject CreateRecalculationDataObject()
        {
            return new DataObject(ObjectTypeNames.OpportunityPosition);
        }

        /// <summary>
        /// The ETag comes from the wrapped data object; when that is empty, a fixed fallback value
        /// is written, so the recalculation object never carries an empty ETag.
        /// </summary>
        public void ApplyValuesToRecalculationDataObject(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject)
        {
            recalculationDataObject.ETag = positionCoreDataObject.WrappedDataObject.ETag;
            if (string.IsNullOrEmpty(recalculationDataObject.ETag))
            {
                recalculationDataObject.ETag = "MDthYmM=";
            }

            SetRecalculationDataObjectFields(positionCoreDataObject, recalculationDataObject);
        }

        protected void SetRecalculationStringField(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject,
            FieldName fieldName)
        {
            recalculationDataObject.SetField(fieldName,
                positionCoreDataObject[fieldName].GetValue<string>());
        }

        /// <summary>
        /// A null position value is sent as 0.
        /// </summary>
        protected void SetRecalculationDecimalField(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject,
            FieldName fieldName)
        {
            recalculationDataObject.SetField(fieldName,
                positionCoreDataObject[fieldName].GetValue<decimal?>() ?? 0.0m);
        }

        /// <summary>
        /// Wraps the single object in a list for the batch call and uses only the first returned
        /// object, or null when the list is empty.
        /// </summary>
        private async Task<IDataObject> RecalculatePositionValuesAsync(
            IDataObject recalculationDataObject,
            GUID customerGuid,
            FieldName changedFieldName,
            decimal newFieldValue)
        {
            var recalculationDataObjectList = new DataObjectList(
                recalculationDataObject);

            var recalculatedPositions = await _backend.RecalculateOpportunityPositions(
                recalculationDataObjectList, newFieldValue, changedFieldName, customerGuid);
            return recalculatedPositions.Objects.FirstOrDefault();
        }

        /// <summary>
        /// Decimal, int and long results become decimal?, and strings are copied as they are. Any
        /// other value, null included, writes 0. For example, an int 3 becomes 3m, while a double
        /// or a missing field becomes 0.
        /// </summary>
        protected void CopyRecalculatedFieldValue(
            IDependentCoreDataObject positionCoreDataObject,
            IDataObject recalculationDataObject,
            FieldName fieldName)
        {
            switch (recalculationDataObject.GetField(fieldName))
            {
                case decimal v1:
                    positionCoreDataObject[fieldName].SetValue((decimal?)v1);
                    break;

                case int v2:
                    positionCoreDataObject[fieldName].SetValue((decimal?)v2);
                    break;

                case long v3:
                    positionCoreDataObject[fieldName].SetValue((decimal?)v3);
                    break;

                case string v4:
                    positionCoreDataObject[fieldName].SetValue(v4);
                    break;

                default:
                    positionCoreDataObject[fieldName].SetValue((decimal?)0);
                    break;
            }
        }

        #endregion
    }
}
