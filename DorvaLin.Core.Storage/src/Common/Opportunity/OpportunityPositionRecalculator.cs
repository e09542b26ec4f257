/*
 * Recalculates the pricing fields of an opportunity position after one of them is edited,
 * returning a new data object rather than changing the input. Every public method funnels into
 * RecalculateInternal, which reads eight numeric fields and treats missing ones as zero. It
 * applies the edited value, records which dependent fields must follow, then derives total,
 * absolute discount and margins in that fixed order. CreateNewPosition builds the result and
 * rounds each value to a per-field scale, which GetScale reads from the opportunity position
 * schema through a SessionAwareLazy. A decimal overflow during a recalculation hands the caller
 * the untouched input.
 */
using System;
using System.Collections.Generic;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Http.Exception;
using System.Diagnostics;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Storage.Common.Opportunity
{
	public sealed class OpportunityPositionRecalculator : IOpportunityPositionRecalculator
	{
		/// <summary>
		/// GetScale builds one scale entry per name listed here, and SetField looks every written
		/// field up in that map. A new output field must be added here too, or its lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private static readonly FieldName[] OutputFields = { "PRODUCTPRICE", "ADJUSTEDPRICE", "DISCOUNT", "DISCOUNTABSOLUT", "QUANTITY", "TOTALPRICE", "MARGINALRETURN", "MARGINALRETURNRELATIVE" };

		/// <summary>
		/// Maps a field name to its number of decimal places and is filled by GetScale. The
		/// constructor only hands over the factory, so the schema is read later, from inside
		/// SetField.
		/// </summary>
		private readonly SessionAwareLazy<Dictionary<FieldName, int>> _fieldScales;

		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		public OpportunityPositionRecalculator(ISessionAwareCacheManager sessionAwareCacheManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_fieldScales = new SessionAwareLazy<Dictionary<FieldName, int>>(sessionAwareCacheManager, GetScale);
		}

		/// <summary>
		/// Passes a purchase price of zero, so a full margin recalculation takes the unknown-price
		/// branch. The margin then equals the total, and the percentage is 100, -100 or 0 by its
		/// sign.
		/// </summary>
		public IDataObject RecalculatePosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue)
		{
			return SafeRecalculateInternal(initialPositionItem, changedField, newValue, 0M);
		}

		/// <summary>
		/// Works like RecalculatePosition but in currency mode. A quantity of zero then still
		/// recalculates the margin percentage, which comes out as 100.
		/// </summary>
		public IDataObject RecalculatePositionWithDifferentCurrency(IDataObject initialPositionItem, FieldName changedField, decimal newValue)
		{
			return SafeRecalculateInternal(initialPositionItem, changedField, newValue, 0M, true);
		}

		/// <summary>
		/// A nonzero purchase price makes the margin equal the total minus the purchase price times
		/// the quantity.
		/// </summary>
		public IDataObject RecalculateProductPosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal productPurchasePrice)
		{
			return SafeRecalculateInternal(initialPositionItem, changedField, newValue, productPurchasePrice);
		}

		/// <summary>
		/// Applies quantity, then price, then discount, each step starting from the previous
		/// result. A price step resets any discount, so the rebate must come last. A price or
		/// discount left out (null, the default) leaves that step out.
		/// </summary>
		public IDataObject RecalculateQuantityWithSalesObjects(IDataObject initialPositionItem, decimal newQuantity, decimal productPurchasePrice, decimal? customPrice = null, decimal? customRebate = null)
		{
			try
			{
				// Each step takes the previous step's output as its input, so the price step sees
				// the new quantity.
				var result = RecalculateInternal(initialPositionItem, FieldNames.OpportunityPosition.Quantity, newQuantity, productPurchasePrice);
				if (customPrice.HasValue)
				{
					result = RecalculateInternal(result, FieldNames.OpportunityPosition.ProductPrice, customPrice.Value, productPurchasePrice);
				}
				if (customRebate.HasValue)
				{
					result = RecalculateInternal(result, "DISCOUNT", customRebate.Value, productPurchasePrice);
				}
				return result;
			}
			catch (OverflowException)
			{
				// Returns the original input and drops any steps that had already succeeded.
				return initialPositionItem;
			}
		}

		private IDataObject SafeRecalculateInternal(IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal? productPurchasePrice, bool differentCurrency = false)
		{
			try
			{
				return RecalculateInternal(initialPositionItem, changedField, newValue, productPurchasePrice, differentCurrency);
			}
			catch (OverflowException)
			{
				// Decimal arithmetic throws OverflowException when a product or quotient leaves
				// the decimal range, for example a huge quantity times a huge price. The caller
				// then gets the same input object back.
				return initialPositionItem;
			}
		}

		private IDataObject RecalculateInternal(IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal? productPurchasePrice, bool differentCurrency = false)
		{
			// Zero is what the margin step below treats as an unknown purchase price. This line
			// only turns a null into that zero.
			productPurchasePrice = productPurchasePrice ?? 0M;

			// The switch only records which derived fields must follow the edit. The blocks after
			// it compute them in a fixed order, total first, because the margins read totalPrice.
			var recalculatedFields = new HashSet<FieldName>();
			// Missing or null fields count as zero, so a position that has only a price can still
			// be recalculated.
			var productPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.ProductPrice) ?? 0M;
			var adjustedPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.AdjustedPrice) ?? 0M;
			var discount = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.Discount) ?? 0M;
			var discountAbsolute = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.DiscountAbsolute) ?? 0M;
			var marginalReturnRelative = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.MarginalReturnRelative) ?? 0M;
			var marginalReturn = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.MarginalReturn) ?? 0M;
			var quantity = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.Quantity) ?? 0M;
			var totalPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.TotalPrice) ?? 0M;
			switch ((string) changedField)
			{
				// A new list price discards any discount, and the adjusted price becomes the list
				// price. Example: price 50, quantity 4 and purchase price 30 give total 200,
				// margin 200 - 120 = 80, and percentage 100 * (1 - 30/50) = 40.
				case "PRODUCTPRICE":
					productPrice = newValue;
					discount = 0;
					discountAbsolute = 0;
					adjustedPrice = productPrice;
					recalculatedFields.AddRange(new FieldName[] {FieldNames.OpportunityPosition.MarginalReturn, FieldNames.OpportunityPosition.MarginalReturnRelative, "TOTALPRICE"});
					break;
				case "ADJUSTEDPRICE":
					adjustedPrice = newValue;
					// The discount is how far the adjusted price lies below the list price, in
					// percent: list 80 and adjusted 60 give 100 - 75 = 25. A zero list price
					// yields 0, since dividing a decimal by zero would throw
					// DivideByZeroException.
					discount = productPrice == 0 ? 0 : (100 - (adjustedPrice * 100 / productPrice));
					recalculatedFields.AddRange(new FieldName[] {"DISCOUNTABSOLUT", FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn, "TOTALPRICE"});
					break;
				case "DISCOUNT":
					// A percentage above 100 is not applied, but the margins are still
					// recalculated from the stored values.
					if (newValue > 100)
					{
						recalculatedFields.AddRange(new FieldName[] {FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn});
					}
					else
					{
						discount = newValue;
						// Example: list price 50 with discount 20 gives an adjusted price of 50 *
						// 80 / 100 = 40.
						adjustedPrice = productPrice * (100 - discount) / 100;
						recalculatedFields.AddRange(new FieldName[] {"DISCOUNTABSOLUT", FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn, "TOTALPRICE"});
					}
					break;
				case "DISCOUNTABSOLUT":
				case "DISCOUNTABSOLUTE":
					// An amount larger than the current total is not applied; only the margins are
					// refreshed.
					if (newValue > totalPrice)
					{
						recalculatedFields.AddRange(new FieldName[] {FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn});
					}
					else
					{
						// When the total is zero, the entered amount is dropped to zero.
						discountAbsolute = totalPrice == 0 ? 0 : newValue;
						var totalPriceBefore = productPrice * quantity;
						// The percentage is taken against the undiscounted total, list price times
						// quantity. List 50, quantity 4 and amount 30 give 30 * 100 / 200 = 15 and
						// an adjusted price of 42.5, so the total becomes 170.
						discount = totalPriceBefore == 0 ? 0 : (discountAbsolute * 100 / totalPriceBefore);
						adjustedPrice = productPrice * (100 - discount) / 100;
						// DISCOUNTABSOLUT is left out of the set, so the entered amount is kept
						// instead of being recomputed from the unit prices.
						recalculatedFields.AddRange(new FieldName[] {FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn, "TOTALPRICE"});
					}
					break;
				case "MARGINALRETURNRELATIVE":
					marginalReturnRelative = newValue;
					// Only MarginalReturn is marked, which selects the branch that derives it as
					// total times percentage / 100.
					recalculatedFields.Add(FieldNames.OpportunityPosition.MarginalReturn);
					break;
				case "MARGINALRETURN":
					marginalReturn = newValue;
					// Only the percentage is marked, so it is derived as margin over total, or set
					// to 100 when the total is zero.
					recalculatedFields.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
					break;
				case "QUANTITY":
					// A negative quantity is not applied; only the margins are refreshed from the
					// stored values.
					if (newValue < 0)
					{
						recalculatedFields.AddRange(new FieldName[] {FieldNames.OpportunityPosition.MarginalReturnRelative, FieldNames.OpportunityPosition.MarginalReturn});
					}
					else
					{
						quantity = newValue;
						recalculatedFields.AddRange(new FieldName[] {"DISCOUNTABSOLUT", FieldNames.OpportunityPosition.MarginalReturn, "TOTALPRICE"});
						// With the next check, the percentage is recalculated in every case except
						// a zero quantity outside currency mode. In that case only the margin is
						// recalculated, and with a zero total it becomes zero.
						if (quantity == 0 && differentCurrency)
						{
							recalculatedFields.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
						}
						if (quantity != 0)
						{
							recalculatedFields.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
						}
					}
					break;
				default:
					// Any other field name returns the input object itself, not a new one.
					return initialPositionItem;
			}

			if (recalculatedFields.Contains("TOTALPRICE"))
			{
				// Runs before the margin blocks because they read totalPrice.
				totalPrice = adjustedPrice * quantity;
			}
			if (recalculatedFields.Contains("DISCOUNTABSOLUT"))
			{
				// Comes from the unit prices, not from the discount percentage: list 50, adjusted
				// 40 and quantity 4 give 40.
				discountAbsolute = (productPrice - adjustedPrice) * quantity;
			}
			if (recalculatedFields.Contains(FieldNames.OpportunityPosition.MarginalReturn) && recalculatedFields.Contains(FieldNames.OpportunityPosition.MarginalReturnRelative))
			{
				// RecalculatePosition and RecalculatePositionWithDifferentCurrency always reach
				// this branch because they pass zero. The other public methods reach it when given
				// a zero purchase price.
				if (productPurchasePrice == 0)
				{
					// First set the margin because this hasn't changed by, the calculation itself
					marginalReturn = totalPrice;
					if (differentCurrency && quantity == 0)
					{
						// It has changed due to a currency change, so a margin of 100% should be displayed, if we don't know, we just assume that due to the price limit place
						marginalReturnRelative = 100;
					}
					else if (marginalReturn == 0)
					{
						marginalReturnRelative = 0;
					}
					// since the purchase price is unknown or 0, we just guess that the margin should be positive or negative based of the current margin
					else if (marginalReturn < 0)
					{
						marginalReturnRelative = -100;
					}
					else
					{
						marginalReturnRelative = 100;
					}
				}
				else
				{
					marginalReturn = totalPrice - productPurchasePrice.Value * quantity;
					if (quantity == 0)
					{
						// With a zero quantity the margin is already zero, and the percentage is
						// set to 100 rather than computed.
						marginalReturnRelative = 100;
					}
					else if (adjustedPrice == 0)
					{
						marginalReturnRelative = -100;
					}
					else
					{
						// Uses unit prices, so the result does not depend on quantity: adjusted 40
						// and purchase 30 give 25.
						marginalReturnRelative = 100 * (1 - productPurchasePrice.Value / adjustedPrice);
					}

					// Example: adjusted -10 and purchase 5 give 100 * (1 - 5 / -10) = 150, which
					// is flipped to -150.
					if (adjustedPrice < 0)
					{
						marginalReturnRelative *= -1;
					}
				}
			}
			else if (recalculatedFields.Contains(FieldNames.OpportunityPosition.MarginalReturn))
			{
				// Only the margin was marked, so the stored percentage is applied to the new
				// total: 25 percent of 170 gives 42.5.
				marginalReturn = totalPrice * marginalReturnRelative / 100;
			}
			else if (recalculatedFields.Contains(FieldNames.OpportunityPosition.MarginalReturnRelative))
			{
				// Only the percentage was marked: margin 80 on a total of 200 gives 40, and a zero
				// total yields 100.
				marginalReturnRelative = totalPrice != 0 ? marginalReturn * 100 / totalPrice : 100;
			}

			return CreateNewPosition(initialPositionItem, productPrice, adjustedPrice, discount, discountAbsolute, marginalReturnRelative, marginalReturn, quantity, totalPrice);
		}

		private IDataObject CreateNewPosition(IDataObject initialPositionItem, decimal productPrice, decimal adjustedPrice, decimal discount, decimal discountAbsolute, decimal marginalReturnRelative, decimal marginalReturn, decimal quantity, decimal totalPrice)
		{
			// Builds a fresh object from the computed values instead of editing the input. Besides
			// the eight values, only the currency and the product GUID are taken from the input.
			var position = new DataObject(ObjectTypeNames.OpportunityPosition);

			SetField(position, (string) FieldNames.OpportunityPosition.ProductPrice, productPrice);
			SetField(position, (string) FieldNames.OpportunityPosition.AdjustedPrice, adjustedPrice);
			SetField(position, "DISCOUNT", discount);
			SetField(position, "DISCOUNTABSOLUT", discountAbsolute);
			SetField(position, (string) FieldNames.OpportunityPosition.MarginalReturnRelative, marginalReturnRelative);
			SetField(position, (string) FieldNames.OpportunityPosition.MarginalReturn, marginalReturn);
			SetField(position, (string) FieldNames.OpportunityPosition.Quantity, quantity);
			SetField(position, "TOTALPRICE", totalPrice);

			position.SetField(FieldNames.Currency, initialPositionItem.GetField<string>(FieldNames.Currency));

			var productGuid = initialPositionItem.GetField<string>(FieldNames.OpportunityPosition.ProductGuid);
			position.SetField(FieldNames.OpportunityPosition.ProductGuid, productGuid);
			return position;
		}

		private void SetField(IDataObject position, string fieldName, decimal value)
		{
			// A name outside the scale map throws KeyNotFoundException. Reading Value may run
			// GetScale, which can throw OfflineInternalServerException.
			var scale = _fieldScales.Value[fieldName];
			// Math.Round without a mode rounds halves to even: 2.345 at scale 2 gives 2.34, and
			// 2.355 gives 2.36.
			position.SetField(fieldName, Math.Round(value, scale));
		}

		private Dictionary<FieldName, int> GetScale()
		{
			var schemaDefinition = GetOpportunityPositionDefinition();
			var scales = new Dictionary<FieldName, int>();
			foreach (var field in OutputFields)
			{
				schemaDefinition.Fields.TryGetValue(field, out var fieldDefinition);
				// A field missing from the schema, or one without a scale, gets two decimal
				// places.
				scales[field] = fieldDefinition?.Scale ?? 2;
			}
			// Quantity always gets three places, overriding whatever the schema says.
			scales[FieldNames.OpportunityPosition.Quantity] = 3;
			return scales;
		}

		private IObjectTypeDefinition GetOpportunityPositionDefinition()
		{
			try
			{
				return _objectTypeDefinitionRepository.ResolveByObjectTypeName(ObjectTypeNames.OpportunityPosition);
			}
			catch (DefinitionNotFoundException exception)
			{
				// A missing opportunity position definition surfaces as
				// OfflineInternalServerException, built from the original exception.
				throw new OfflineInternalServerException(exception);
			}
		}

		/// <summary>
		/// Conditional("DEBUG") drops calls to this method from builds without the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		private static void PrintPositionChange(IDataObject initialPositionItem, IDataObject recalculatedPosition, FieldName changedField, decimal newValue)
		{
			var fields = new List<FieldName>();
			fields.Add("ADJUSTEDPRICE");
			fields.Add("DISCOUNT");
			fields.Add("DISCOUNTABSOLUT");
			fields.Add("MARGINALRETURN");
			fields.Add("MARGINALRETURNRELATIVE");
			fields.Add("PRODUCTPRICE");
			fields.Add("QUANTITY");
			fields.Add("TOTALPRICE");

			foreach (var field in fields)
			{
				PrintChange(initialPositionItem, recalculatedPosition, field);
			}
		}

		[Conditional("DEBUG")]
		private static void PrintChange(IDataObject initial, IDataObject recalculated, FieldName fieldName)
		{
			var initialValue = initial.GetField<decimal?>(fieldName) ?? 0M;
			var newValue = recalculated.GetField<decimal?>(fieldName) ?? 0M;
		}
	}
}
