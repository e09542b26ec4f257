/*
 * Recomputes the pricing fields of an opportunity position offline after one field is changed, and
 * returns a new position rather than editing the input. A public entry point passes the changed
 * field, its new value and a purchase price to RecalculateInternal. That method reads the eight
 * pricing fields, applies the edit in a switch, and records which dependent fields must be
 * derived. It then derives total, absolute discount and margins in a fixed order and builds the
 * result through CreateNewPosition. CreateNewPosition rounds each value to a per-field scale that
 * is looked up once from the position's object type definition and cached per session. An overflow
 * anywhere in the arithmetic makes the public methods return the untouched input.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.DomainEntity;
using Debug = System.Diagnostics.Debug;

namespace DorvaLin.Core.Storage.Common.Calculators
{
   /// <summary>
   ///     The OpportunityPositionRecalculator is used to edit a position of an opportunity, by rounding and recalculating based on the position's scale.
   /// </summary>
   /// <remarks>This is the offline-version of the backend business logic for estimation and sales orders</remarks>
   public sealed class OpportunityPositionRecalculator : IOpportunityPositionRecalculator
   {
      /// <summary>
      /// The pricing fields that get a rounding scale in GetScale; SetField looks up every field it
      /// writes here, so each field written in CreateNewPosition must be in this list.
      /// </summary>
      private static readonly FieldName[] OutputFields = new[]
     {
          FieldNames.OpportunityPosition.ProductPrice,
         FieldNames.OpportunityPosition.AdjustedPrice,
         FieldNames.OpportunityPosition.Discount,
         FieldNames.OpportunityPosition.DiscountAbsolute,
         FieldNames.OpportunityPosition.Quantity,
         FieldNames.OpportunityPosition.TotalPrice,
         FieldNames.OpportunityPosition.MarginalReturn,
         FieldNames.OpportunityPosition.MarginalReturnRelative
      };

      /// <summary>
      /// Maps each output field to its number of decimal places; it is built by GetScale through
      /// the session-aware lazy wrapper rather than in the constructor.
      /// </summary>
      private readonly SessionAwareLazy<Dictionary<FieldName, int>> _fieldScales;
      private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

      public OpportunityPositionRecalculator(
          ISessionAwareCacheManager sessionAwareCacheManager,
          IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
      {
         this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
         // GetScale is passed as the factory, so the object type definition is not read until the
         // first position is rounded.
         this._fieldScales = new SessionAwareLazy<Dictionary<FieldName, int>>(
            sessionAwareCacheManager,
            this.GetScale);
      }


      public IDataObject RecalculatePosition(
          IDataObject initialPositionItem, FieldName changedField, decimal newValue)
      {
         // No purchase price is passed, so RecalculateInternal treats it as 0, and the margin
         // becomes the whole total whenever both margin fields are derived.
         return this.SafeRecalculateInternal(initialPositionItem, changedField, newValue, 0);
      }

      public IDataObject RecalculatePositionWithDifferentCurrency(
          IDataObject initialPositionItem, FieldName changedField, decimal newValue)
      {
         // The differentCurrency flag only matters for a zero quantity: it makes the relative
         // margin get derived, and with no purchase price it becomes 100.
         return this.SafeRecalculateInternal(initialPositionItem, changedField, newValue, 0, true);
      }

      public IDataObject RecalculateProductPosition(
          IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal productPurchasePrice)
      {
         // Same as RecalculatePosition, but margins are computed against the given purchase price
         // per unit.
         return this.SafeRecalculateInternal(initialPositionItem, changedField, newValue, productPurchasePrice);
      }

      /// <summary>
      /// Applies the quantity first, then the price, then the discount, each step working on the
      /// previous result. A price step resets any discount, so the rebate must come last. Null,
      /// the default, leaves out a step. If any step overflows, the untouched original is returned.
      /// </summary>
      public IDataObject RecalculateQuantityWithSalesObjects(
          IDataObject initialPositionItem, decimal newQuantity, decimal productPurchasePrice,
          decimal? customPrice = null, decimal? customRebate = null)
      {
         // Each step goes through CreateNewPosition, so the values are rounded between steps, and
         // the next step reads the rounded fields of the previous result.
         try
         {
            var result = this.RecalculateInternal(
                initialPositionItem,
                FieldNames.OpportunityPosition.Quantity,
                newQuantity,
                productPurchasePrice);

            if (customPrice.HasValue)
            {
               result = this.RecalculateInternal(
                   result,
                   FieldNames.OpportunityPosition.ProductPrice,
                   customPrice.Value,
                   productPurchasePrice);
            }

            if (customRebate.HasValue)
            {
               result = this.RecalculateInternal(
                   result,
                   FieldNames.OpportunityPosition.Discount,
                   customRebate.Value,
                   productPurchasePrice);
            }

            return result;
         }
         catch (OverflowException)
         {
            // OfflineInternalServerException from the tax-rate check is not caught here and
            // reaches the caller.
            return initialPositionItem;
         }
      }

      private IDataObject SafeRecalculateInternal(
          IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal? productPurchasePrice, bool differentCurrency = false)
      {
         try
         {
            return this.RecalculateInternal(initialPositionItem, changedField, newValue, productPurchasePrice, differentCurrency);
         }
         catch (OverflowException)
         {
            // Only OverflowException is turned into "no change"; other exceptions propagate.
            return initialPositionItem;
         }
      }

      private IDataObject RecalculateInternal(IDataObject initialPositionItem,
          FieldName changedField,
          decimal newValue,
          decimal? productPurchasePrice,
          bool differentCurrency = false)
      {
         // Positions that carry a tax rate are refused outright with a user-facing message instead
         // of being recalculated.
         if (!string.IsNullOrEmpty(initialPositionItem.GetField<string>(FieldNames.OpportunityPosition.TaxRateGuid)))
         {
            throw new OfflineInternalServerException
            {
               ErrorMessageToDisplay = DorvaLin.Core.Base.Resource.Strings.Strings.OfflineProductPositionCalculationErrorMessage
            };
         }

         // All public callers pass a value, but the coalesce keeps the later
         // productPurchasePrice.Value reads from failing if null is ever passed.
         productPurchasePrice = productPurchasePrice ?? 0m;

         // Collects the fields to derive after the switch; the blocks below read it in a fixed
         // order, first total, then absolute discount, then the margins.
         var fieldsToUpdate = new HashSet<FieldName>();
         // Missing fields count as 0, so a sparse position still produces a full set of eight
         // values.
         var productPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.ProductPrice) ?? 0;
         var adjustedPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.AdjustedPrice) ?? 0;
         var discount = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.Discount) ?? 0;
         var discountAbsolute = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.DiscountAbsolute) ?? 0;
         var marginalReturnRelative = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.MarginalReturnRelative) ?? 0;
         var marginalReturn = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.MarginalReturn) ?? 0;
         var quantity = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.Quantity) ?? 0;
         var totalPrice = initialPositionItem.GetField<decimal?>(FieldNames.OpportunityPosition.TotalPrice) ?? 0;

         switch (changedField)
         {
            // A new list price drops any discount, so the adjusted price equals the new price and
            // the total and both margins are rebuilt.
            case var _ when changedField == FieldNames.OpportunityPosition.ProductPrice:
               {
                  productPrice = newValue;
                  discount = 0;
                  discountAbsolute = 0;
                  adjustedPrice = productPrice;
                  fieldsToUpdate.AddRange(new[] {
                        FieldNames.OpportunityPosition.MarginalReturn,
                        FieldNames.OpportunityPosition.MarginalReturnRelative,
                        FieldNames.OpportunityPosition.TotalPrice
                    });
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.AdjustedPrice:
               {
                  adjustedPrice = newValue;
                  // The discount is the percentage the adjusted price lies below the list price,
                  // for example list 200 and adjusted 150 give 100 - 15000/200 = 25; a zero list
                  // price gives 0 to avoid dividing by zero.
                  discount = productPrice == decimal.Zero ? decimal.Zero : (100 - ((adjustedPrice * 100) / productPrice));
                  fieldsToUpdate.AddRange(new[] {
                        FieldNames.OpportunityPosition.DiscountAbsolute,
                        FieldNames.OpportunityPosition.MarginalReturnRelative,
                        FieldNames.OpportunityPosition.MarginalReturn,
                        FieldNames.OpportunityPosition.TotalPrice
                    });
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.Discount:
               {
                  // A percentage above 100 is not applied; prices and totals stay as they were and
                  // only the margins are recomputed.
                  if (newValue > 100)
                  {
                     fieldsToUpdate.AddRange(new[] {
                            FieldNames.OpportunityPosition.MarginalReturnRelative,
                            FieldNames.OpportunityPosition.MarginalReturn
                        });
                  }
                  else
                  {
                     discount = newValue;
                     // For example list 80 with discount 25 gives 80 * 75 / 100 = 60.
                     adjustedPrice = productPrice * (100 - discount) / 100;
                     fieldsToUpdate.AddRange(new[] {
                            FieldNames.OpportunityPosition.DiscountAbsolute,
                            FieldNames.OpportunityPosition.MarginalReturnRelative,
                            FieldNames.OpportunityPosition.MarginalReturn,
                            FieldNames.OpportunityPosition.TotalPrice
                        });
                  }
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.DiscountAbsolute:
            // Both field names are handled the same way.
            case var _ when changedField == FieldNames.OpportunityPosition.DiscountAbsoluteOldName:
               // An absolute discount larger than the current total is not applied; only the
               // margins are recomputed.
               if (newValue > totalPrice)
               {
                  fieldsToUpdate.AddRange(new[] {
                        FieldNames.OpportunityPosition.MarginalReturnRelative,
                        FieldNames.OpportunityPosition.MarginalReturn
                    });
               }
               else
               {
                  // When the current total is 0, the absolute discount is forced to 0 whatever
                  // value was entered.
                  discountAbsolute =
                     totalPrice == decimal.Zero ? decimal.Zero : newValue;

                  var positionTotalWithoutDiscount = productPrice * quantity;

                  // The discount is converted to a percentage of the undiscounted total, for
                  // example list 50, quantity 4 and an absolute discount of 20 give 2000 / 200 =
                  // 10, so the adjusted price becomes 45 and the total 180.
                  discount = positionTotalWithoutDiscount == decimal.Zero
                     ? decimal.Zero :
                  (discountAbsolute * 100) / positionTotalWithoutDiscount;

                  adjustedPrice = productPrice * (100 - discount) / 100;
                  fieldsToUpdate.AddRange(new[] {
                        FieldNames.OpportunityPosition.MarginalReturnRelative,
                        FieldNames.OpportunityPosition.MarginalReturn,
                        FieldNames.OpportunityPosition.TotalPrice
                    });
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.MarginalReturnRelative:
               {
                  marginalReturnRelative = newValue;
                  // Only the absolute margin is derived, from the current total and this
                  // percentage.
                  fieldsToUpdate.Add(FieldNames.OpportunityPosition.MarginalReturn);
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.MarginalReturn:
               {
                  marginalReturn = newValue;
                  // Only the percentage is derived, from this amount and the current total.
                  fieldsToUpdate.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
               }
               break;
            case var _ when changedField == FieldNames.OpportunityPosition.Quantity:
               {
                  // A negative quantity is ignored; only the margins are recomputed with the old
                  // quantity.
                  if (newValue < 0)
                  {
                     fieldsToUpdate.AddRange(new[] {
                            FieldNames.OpportunityPosition.MarginalReturnRelative,
                            FieldNames.OpportunityPosition.MarginalReturn
                        });
                  }
                  else
                  {
                     quantity = newValue;

                     fieldsToUpdate.AddRange(new[] {
                            FieldNames.OpportunityPosition.DiscountAbsolute,
                            FieldNames.OpportunityPosition.MarginalReturn,
                            FieldNames.OpportunityPosition.TotalPrice
                        });
                     // When the quantity is 0, the relative margin is only derived in the
                     // different-currency case; otherwise only the absolute margin is derived, and
                     // it becomes 0 because the total is 0.
                     if (quantity == decimal.Zero && differentCurrency)
                     {
                        fieldsToUpdate.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
                     }
                     if (quantity != decimal.Zero)
                     {
                        fieldsToUpdate.Add(FieldNames.OpportunityPosition.MarginalReturnRelative);
                     }
                  }
               }
               break;
            default:
               // Any other field is not part of the calculation, and the input object itself is
               // returned unchanged.
               return initialPositionItem;
         }

         if (fieldsToUpdate.Contains(FieldNames.OpportunityPosition.TotalPrice))
         {
            // This must run before the margin blocks, which read the new total.
            totalPrice = adjustedPrice * quantity;
         }
         if (fieldsToUpdate.Contains(FieldNames.OpportunityPosition.DiscountAbsolute))
         {
            // Recomputed from the list and adjusted prices, for example (50 - 45) * 4 = 20; this
            // replaces any absolute value set earlier in the switch.
            discountAbsolute = (productPrice - adjustedPrice) * quantity;
         }

         if (fieldsToUpdate.Contains(FieldNames.OpportunityPosition.MarginalReturn) &&
             fieldsToUpdate.Contains(FieldNames.OpportunityPosition.MarginalReturnRelative))
         {
            // With no purchase price, the whole total counts as margin, so the relative margin is
            // only its sign, -100, 0 or 100.
            if (productPurchasePrice == decimal.Zero)
            {
               //es hat kein Produkt gewählt, auf den Estimation-Status ist normalerweise keine direct entry position oder wurde auf den status auf von anderen status versetzt
               marginalReturn = totalPrice;

               if (differentCurrency && quantity == decimal.Zero)
               {
                  marginalReturnRelative = 100;
               }
               else
               {
                  if (marginalReturn == decimal.Zero) marginalReturnRelative = 0;
                  else if (marginalReturn < 0m) marginalReturnRelative = -100;
                  else marginalReturnRelative = 100;
               }

            }
            else
            {
               // For example a total of 180, a purchase price of 30 and a quantity of 4 give 180 -
               // 120 = 60, and the relative margin is 100 * (1 - 30/45), about 33.33 before
               // rounding.
               marginalReturn = totalPrice - (productPurchasePrice.Value * quantity);

               if (quantity == decimal.Zero)
               {
                  // A zero quantity forces 100 before the division by the adjusted price can be
                  // reached.
                  marginalReturnRelative = 100;
               }
               else
               {
                  if (adjustedPrice == decimal.Zero)
                  {
                     marginalReturnRelative = -100;
                  }
                  else
                  {
                     marginalReturnRelative = 100 * (1 - ((productPurchasePrice.Value) / (adjustedPrice)));
                  }
               }

               // The sign is flipped for a negative adjusted price, so that a negative price does
               // not flip the sign of the ratio above.
               if (adjustedPrice < 0m)
               {
                  marginalReturnRelative *= -1;
               }
            }
         }
         else if (fieldsToUpdate.Contains(FieldNames.OpportunityPosition.MarginalReturn))
         {
            // The percentage is kept and applied to the new total, for example 180 at 20 percent
            // gives 36.
            marginalReturn =
               (totalPrice *
               marginalReturnRelative) /
               100;
         }
         else if (fieldsToUpdate.Contains(FieldNames.OpportunityPosition.MarginalReturnRelative))
         {
            // A zero total gives 100 instead of dividing by zero.
            marginalReturnRelative = totalPrice != decimal.Zero ? (marginalReturn * 100) / totalPrice : 100;
         }

         return this.CreateNewPosition(
             initialPositionItem,
             productPrice,
             adjustedPrice,
             discount,
             discountAbsolute,
             marginalReturnRelative,
             marginalReturn,
             quantity,
             totalPrice);
      }

      private IDataObject CreateNewPosition(
          IDataObject initialPositionItem,
          decimal productPrice,
          decimal adjustedPrice,
          decimal discount,
          decimal discountAbsolute,
          decimal marginalReturnRelative,
          decimal marginalReturn,
          decimal quantity,
          decimal totalPrice)
      {
         // The result is a fresh object with only the eight pricing fields, the currency and the
         // product GUID; any other field of the input is not carried over.
         var result = new DataObject(
             ObjectTypeNames.OpportunityPosition);

         this.SetField(result, FieldNames.OpportunityPosition.ProductPrice, productPrice);
         this.SetField(result, FieldNames.OpportunityPosition.AdjustedPrice, adjustedPrice);
         this.SetField(result, FieldNames.OpportunityPosition.Discount, discount);
         this.SetField(result, FieldNames.OpportunityPosition.DiscountAbsolute, discountAbsolute);
         this.SetField(result, FieldNames.OpportunityPosition.MarginalReturnRelative, marginalReturnRelative);
         this.SetField(result, FieldNames.OpportunityPosition.MarginalReturn, marginalReturn);
         this.SetField(result, FieldNames.OpportunityPosition.Quantity, quantity);
         this.SetField(result, FieldNames.OpportunityPosition.TotalPrice, totalPrice);
          
         // Currency and product GUID are copied as they are, without rounding.
         result.SetField(FieldNames.Currency, initialPositionItem.GetField<string>(FieldNames.Currency));
          
         var productGuid = initialPositionItem.GetField<string>(FieldNames.OpportunityPosition.ProductGuid);
         result.SetField(FieldNames.OpportunityPosition.ProductGuid, productGuid);

         return result;
      }


      private void SetField(IDataObject position, string fieldName, decimal value)
      {
         // Throws if the field is not in OutputFields, because the dictionary holds only those
         // keys.
         var scale = this._fieldScales.Value[fieldName];
         // Math.Round with a digit count rounds midpoints to the even neighbour, so 0.125 at scale
         // 2 becomes 0.12.
         position.SetField(fieldName, Math.Round(value, scale));
      }

      private Dictionary<FieldName, int> GetScale()
      {
         var opportunityPositionDefinition = this.GetOpportunityPositionDefinition();
         var fieldScales = new Dictionary<FieldName, int>();

         foreach (var fieldName in OutputFields)
         {
            // A field missing from the definition, or one without a scale, falls back to 2 decimal
            // places.
            opportunityPositionDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition);
            fieldScales[fieldName] = fieldDefinition?.Scale ?? 2;
         }

         //quantity has a higher scale than the other fields
         fieldScales[FieldNames.OpportunityPosition.Quantity] = 3;

         return fieldScales;
      }

      private IObjectTypeDefinition GetOpportunityPositionDefinition()
      {
         if (!this._objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
            ObjectTypeNames.OpportunityPosition,
            out var opportunityPositionDefinition))
         {
            // Without the definition no scale can be built, so the first rounding fails with this
            // exception.
            throw new OfflineInternalServerException();
         }

         return opportunityPositionDefinition;
      }

      /// <summary>
      /// Because of the Conditional attribute, calls to this method are removed unless DEBUG is
      /// defined.
      /// </summary>
      [Conditional("DEBUG")]
      private static void PrintPositionChange(IDataObject initialPositionItem, IDataObject recalculatedPosition, FieldName changedField, decimal newValue)
      {

         var fieldsToLog = new List<FieldName>
         {
             FieldNames.OpportunityPosition.AdjustedPrice,
            FieldNames.OpportunityPosition.Discount,
            FieldNames.OpportunityPosition.DiscountAbsolute,
            FieldNames.OpportunityPosition.MarginalReturn,
            FieldNames.OpportunityPosition.MarginalReturnRelative,
            FieldNames.OpportunityPosition.ProductPrice,
            FieldNames.OpportunityPosition.Quantity,
            FieldNames.OpportunityPosition.TotalPrice
         };

         foreach (var fieldName in fieldsToLog)
         {
            PrintChange(initialPositionItem, recalculatedPosition, fieldName);
         }
      }

      [Conditional("DEBUG")]
      private static void PrintChange(IDataObject initial, IDataObject recalculated, FieldName fieldName)
      {
         // Missing values on either side read as 0, like the input fields in RecalculateInternal.
         var initialValue = initial.GetField<decimal?>(fieldName) ?? 0;
         var calculatedValue = recalculated.GetField<decimal?>(fieldName) ?? 0;
      }
   }
}
