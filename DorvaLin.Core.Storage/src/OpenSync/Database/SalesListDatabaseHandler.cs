/*
 * Stores synchronized sales lists and their items in a local database and recalculates an
 * opportunity position offline from product data and sales list prices and rebates. Storing writes
 * the list rows, deletes each stored list's existing items, then inserts the new items, so a
 * list's items are replaced as a whole. Removal splits tags into address and general ones: general
 * lists and items are deleted by guid, address ones by guid and sales type. Recalculation picks
 * one of four calculator paths depending on whether the position has a product guid, whether the
 * currencies match, and whether an address is given with a quantity change. Only the quantity path
 * reads sales list items, to find a tiered custom price and rebate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using SalesListItem = DorvaLin.Core.Storage.OpenSync.Database.Model.OpenSyncSalesListItem;
using SalesList = DorvaLin.Core.Storage.OpenSync.Database.Model.OpenSyncSalesList;
using SalesTag = DorvaLin.Core.Storage.OpenSync.Database.Model.OpenSyncSalesTag;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    using Common.Calculators;
    using Common.DatabaseHandler;

    public sealed class SalesListDatabaseHandler : OpenSyncDatabaseHandlerBase, ISalesListDatabaseHandler
    {
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly ILocalCalculators _localCalculators;

        public SalesListDatabaseHandler(Databases.IDatabaseRepository databaseRepository, IDataObjectDatabaseHandler dataObjectDatabaseHandler, ILocalCalculators localCalculators) : base(databaseRepository)
        {
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _localCalculators = localCalculators;
        }

        public async Task StoreSalesList(IEnumerable<ISyncSalesListBase> syncSalesListBases)
        {
            var salesListsToStore = syncSalesListBases.ToList();
            // Empty input returns without opening a connection.
            if (salesListsToStore.Any())
            {
                // The order matters: if items were inserted before the removal step, the removal
                // would delete the freshly stored items as well, because both steps match on the
                // parent guid.
                await StoreLists(salesListsToStore);
                await RemoveListItemsOf(salesListsToStore);
                await StoreListItems(salesListsToStore);
            }
        }

        private async Task StoreLists(IEnumerable<ISyncSalesListBase> salesListsToStore)
        {
            var database = await GetConnectionAsync();
            await database.InsertOrReplaceAllAsync(salesListsToStore.Select(list => new SalesList(list)));
        }

        private async Task RemoveListItemsOf(IEnumerable<ISyncSalesListBase> salesLists)
        {
            // Address lists and general lists are split because their items are deleted by
            // different keys.
            salesLists.Bucketize(list => list is ISyncAddressSalesList, out var addressSalesLists, out var generalSalesLists);

            // For address lists the ListId is cast to string, so it must hold a string. The tag
            // pairs that id with the list type, so only items of that type are removed.
            var addressSalesTags = addressSalesLists.Select(list => SalesTag.CreateForAddress((string)list.ListId, list.Type));
            await DeleteEntriesOfAddressSalesList(addressSalesTags);

            // General lists are keyed only by the string form of ListId, so every item under that
            // parent guid is deleted regardless of type.
            var generalSalesListGuids = generalSalesLists.Select(salesList => salesList.ListId.ToString());
            await DeleteEntriesOfSalesList(generalSalesListGuids);
        }

        private async Task DeleteEntriesOfAddressSalesList(IEnumerable<SalesTag> salesTags)
        {
            // Each tag needs its own delete because the predicate matches both guid and type.
            foreach (var addressSalesTag in salesTags)
                await DeleteEntriesOfAddressSalesList(addressSalesTag);
        }

        private async Task DeleteEntriesOfSalesList(IEnumerable<string> generalSalesListGuids)
        {
            var database = await GetConnectionAsync();
            await database.DeleteAsync<SalesListItem>(salesListItem => generalSalesListGuids.Contains(salesListItem.ParentGuid));
        }

        private async Task DeleteEntriesOfAddressSalesList(SalesTag addressSalesTag)
        {
            var database = await GetConnectionAsync();
            // Both type values are cast to int, so they are compared by their numeric enum values.
            await database.DeleteAsync<SalesListItem>(salesListItem => salesListItem.ParentGuid == addressSalesTag.GuidString &&
                                                                       (int)salesListItem.Type == (int)addressSalesTag.SalesType);
        }

        private async Task StoreListItems(List<ISyncSalesListBase> salesListsToStore)
        {
            var database = await GetConnectionAsync();
            // The items of every list are flattened into one insert-or-replace batch.
            await database.InsertOrReplaceAllAsync(salesListsToStore.SelectMany(salesList => salesList.Items).Select(salesItem => new SalesListItem(salesItem)).ToList());
        }

        public async Task RemoveSalesList(IEnumerable<SalesTag> salesTags)
        {
            // Materialized once so that Any and Bucketize do not enumerate the caller's sequence
            // twice.
            var addressSalesListGuidsToRemove = salesTags.ToList();
            if (addressSalesListGuidsToRemove.Any())
            {
                addressSalesListGuidsToRemove.Bucketize(tag => tag.IsForAddress, out var addressSalesTags, out var generalSalesTags);

                var database = await GetConnectionAsync();
                // This is a deferred query over the general bucket, evaluated again by each of the
                // two deletes below.
                var generalSalesListGuids = generalSalesTags.Select(tag => tag.GuidString);
                await database.DeleteAsync<SalesList>(salesList => generalSalesListGuids.Contains(salesList.Guid));
                await DeleteEntriesOfSalesList(generalSalesListGuids);

                var listOfAddressSalesTags = addressSalesTags.ToList();

                foreach (var addressSalesTag in listOfAddressSalesTags)
                {
                    // An address list row is removed only when guid and type both match, so lists
                    // of other types under the same guid stay.
                    await database.DeleteAsync<SalesList>(salesList => salesList.Guid == addressSalesTag.GuidString && salesList.Type == addressSalesTag.SalesType);
                }

                await DeleteEntriesOfAddressSalesList(listOfAddressSalesTags);
            }
        }

        public async Task<DataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField,
            GUID addressGuid = null, CancellationToken? cancellationToken = null)
        {
            // A null list or one without objects fails with the same displayable error as a failed
            // calculation. Only the first object is recalculated.
            var positionItem = opportunityPositions?.Objects.FirstOrDefault() ?? throw CreateOfflineInternalServerException();
            IDataObject result;
            try
            {
                result = await RecalculateOpportunityPosition(positionItem, newValue, changedField, addressGuid);
            }
            catch (OfflineNotFoundException)
            {
                // A missing product or address during lookup is reported as the generic
                // calculation error.
                throw CreateOfflineInternalServerException();
            }
            return new DataObjectList(result);
        }

        private async Task<IDataObject> RecalculateOpportunityPosition(IDataObject positionItem, decimal newValue, FieldName changedField, GUID addressGuid)
        {
            var productGuid = positionItem.GetField<string>(FieldNames.OpportunityPosition.ProductGuid);

            // A position without a product is recalculated from its own fields only.
            if (string.IsNullOrEmpty(productGuid))
                return _localCalculators.OpportunityPositions.RecalculatePosition(positionItem, changedField, newValue);

            var product = await _dataObjectDatabaseHandler.GetDataObject(productGuid, ObjectTypeNames.Product);

            // If the product is not found locally, its currency reads as null, so this branch is
            // taken unless the position currency is null too.
            if (!ProductPriceMatchesPositionPrice(product, positionItem))
                return _localCalculators.OpportunityPositions.RecalculatePositionWithDifferentCurrency(positionItem, changedField, newValue);

            // A missing purchase price counts as 0.
            var productPurchasePrice = product?.GetField<decimal?>(FieldNames.Product.PurchasePrice) ?? default;

            // Sales list prices and rebates apply only when an address is given and the quantity
            // is the field that changed.
            if (string.IsNullOrEmpty(addressGuid) || changedField != FieldNames.OpportunityPosition.Quantity)
                return _localCalculators.OpportunityPositions.RecalculateProductPosition(positionItem, changedField, newValue, productPurchasePrice);

            // The product's list price is the fallback used later when no sales list price
            // applies.
            var productPrice = product?.GetField<decimal?>(FieldNames.Product.Price) ?? default;

            return await RecalculateQuantityWithSalesObjects(positionItem, newValue, addressGuid, productGuid, productPurchasePrice, productPrice);
        }

        private static bool ProductPriceMatchesPositionPrice(IDataObject product, IDataObject positionItem)
        {
            return product?.GetField<string>(FieldNames.Currency) == positionItem.GetField<string>(FieldNames.Currency);
        }

        private async Task<IDataObject> RecalculateQuantityWithSalesObjects(IDataObject positionItem, decimal newQuantityValue, GUID addressGuid, GUID productGuid,
            decimal productPurchasePrice, decimal productPrice)
        {
            var positionCurrency = positionItem.GetField<string>(FieldNames.Currency);
            var salesListItems = await GetSalesListItems(addressGuid, productGuid, positionCurrency);

            // This call also removes entries from salesListItems in place.
            GetSalesValues(salesListItems, newQuantityValue, positionCurrency, out var customPrice, out var customRebate);

            if (!customPrice.HasValue)
                customPrice = productPrice;

            return _localCalculators.OpportunityPositions.RecalculateQuantityWithSalesObjects(positionItem, newQuantityValue, productPurchasePrice, customPrice, customRebate);
        }

        private static void GetSalesValues(List<SalesListItem> salesListItems, decimal quantity, string positionCurrency, out decimal? customPrice, out decimal? customRebate)
        {
            // Rebates above this value are discarded at the end rather than clamped.
            const int maxRebate = 100;

            // If an address-specific price exists, all general price entries are dropped, so
            // address prices win even at a lower quantity tier.
            if (salesListItems.Any(item => item.Type == OpenSyncSalesType.AddressPrice))
                salesListItems.RemoveAll(item => item.Type == OpenSyncSalesType.Price);

            if (salesListItems.Any(item => item.Type == OpenSyncSalesType.AddressRebate))
                salesListItems.RemoveAll(item => item.Type == OpenSyncSalesType.Rebate);

            // Tier filter. For example, with entries from 1, 10 and 50 and a quantity of 20, the
            // entries from 1 and 10 remain, and the sorts below pick the one from 10.
            salesListItems.RemoveAll(item => item.QuantityFrom > quantity);

            // A tie on the tier is broken by the higher price. Only a price whose currency equals
            // the position currency is taken, so null-currency price entries are skipped here,
            // while null-currency rebates are not.
            customPrice = salesListItems.Where(item => item.Type == OpenSyncSalesType.Price || item.Type == OpenSyncSalesType.AddressPrice)
                .OrderByDescending(item => item.QuantityFrom)
                .ThenByDescending(item => item.Price)
                .FirstOrDefault(item => item.Currency?.Equals(positionCurrency) ?? false)?.Price;

            customRebate = salesListItems.Where(item => item.Type == OpenSyncSalesType.Rebate || item.Type == OpenSyncSalesType.AddressRebate)
                .OrderByDescending(item => item.QuantityFrom)
                .ThenByDescending(item => item.Rebate)
                .FirstOrDefault()?.Rebate;

            // A null rebate stays null because the comparison is false. A rebate of 120 becomes
            // null, and 100 is kept.
            customRebate = customRebate > maxRebate ? null : customRebate;
        }

        private async Task<List<SalesListItem>> GetSalesListItems(GUID addressGuid, GUID productGuid, string positionCurrency)
        {
            // The address's price list and rebate list fields are compared with sales list names,
            // not guids, at the query below.
            var address = await _dataObjectDatabaseHandler.GetDataObject(addressGuid, ObjectTypeNames.Address);

            var addressSalesListPriceGuid = address.GetField<string>(FieldNames.Address.PriceList);
            var addressSalesListRebateGuid = address.GetField<string>(FieldNames.Address.RebateList);

            var salesListDatabase = await GetConnectionAsync();
            // Empty fields are dropped so they don't match unnamed lists.
            var salesListNames = new[] { addressSalesListRebateGuid, addressSalesListPriceGuid }.Where(listName => !string.IsNullOrEmpty(listName));
            var relevantSalesLists = await salesListDatabase.QueryAsync<SalesList>(list => salesListNames.Contains(list.Name));

            var salesListGuids = relevantSalesLists.Select(list => list.Guid).ToList();
            // The address guid is added because address-specific items have the address itself as
            // their parent.
            salesListGuids.Add(addressGuid);

            var productGuidAsString = productGuid.ToString();
            var salesListItemsQuery =
                await salesListDatabase.QueryAsync<SalesListItem>(query => query.Where(salesItem => salesItem.ProductGuid == productGuidAsString)
                    .Where(salesItem => salesListGuids.Contains(salesItem.ParentGuid))
                    .Where(salesItem => salesItem.Currency == null || salesItem.Currency == positionCurrency));
            return salesListItemsQuery.ToList();
        }

        /// <summary>
        /// Supplies the user-facing message shared by every offline recalculation failure.
        /// </summary>
        private static OfflineInternalServerException CreateOfflineInternalServerException() => new OfflineInternalServerException { ErrorMessageToDisplay = Strings.OfflineProductPositionCalculationErrorMessage };
    }
}
