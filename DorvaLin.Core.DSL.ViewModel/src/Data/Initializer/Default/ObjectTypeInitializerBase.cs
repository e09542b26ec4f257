using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
   /// <summary>
   ///    Base class for <see cref="IDataObjectInitializer">data object initializers</see> that specializtes by
   ///    <see cref="ObjectTypeName">object-type</see>.
   /// </summary>
   public abstract class ObjectTypeInitializerBase : IDataObjectInitializer
   {
      #region Implementation of IDataObjectInitializer

      public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
      {
         await SetDefaultValuesAsync(coreDataObject, initializationParameters);
      }

      #endregion

      /// <summary>
      ///    Sets the default field values of <paramref name="coreDataObject" />.
      /// </summary>
      /// <param name="coreDataObject">The data object to set default field values for.</param>
      /// <param name="initializationParameters">The <see cref="IDataObjectInitializationParameters">initialization parameters</see>.</param>
      protected virtual async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject,
         IDataObjectInitializationParameters initializationParameters)
      {
         await SetDefaultValuesAsync(coreDataObject, initializationParameters.AncestorDataObjects);
      }

      /// <summary>
      ///    Sets the default field values of <paramref name="coreDataObject" />.
      /// </summary>
      /// <param name="coreDataObject">The data object to set default field values for.</param>
      /// <param name="ancestorCoreDataObjectCollection">The ancestors.</param>
      protected virtual Task SetDefaultValuesAsync(ICoreDataObject coreDataObject,
         IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
      {
         // Only the direct ancestor is passed on, so a new object without ancestors gets a null
         // parent and overrides of SetDefaultValuesFor must allow for that.
         var parentDataObject = ancestorCoreDataObjectCollection.HasAncestors ? ancestorCoreDataObjectCollection.DirectAncestor : null;
         SetDefaultValuesFor(coreDataObject, parentDataObject);
         return Task.FromResult(true);
      }

      /// <summary>
      ///    Sets the default field values of <paramref name="coreDataObject" />.
      /// </summary>
      /// <param name="coreDataObject">The data object to set default field values for.</param>
      /// <param name="parentDataObject">The parent data object. This might be null.</param>
      protected virtual void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
      {
      }

      /// <summary>
      ///    Checks the <see cref="CoreField.Right">field right</see> ensuring that the <see cref="CoreField" /> is at least
      ///    writable (<see cref="FieldRight.Full" />) and then sets a
      ///    <see cref="SelectionValueListFieldType.IPossibleValue">suggested value</see> for the field of type
      ///    <see cref="ISuggestedValue" />.
      /// </summary>
      /// <param name="coreDataObject">The core data object.</param>
      /// <param name="fieldName">The field name.</param>
      /// <param name="selectSuggestionFunc">A function which selects a suggestion from several possible values.</param>
      protected void CheckRightAndSetSuggestedValue(ICoreDataObject coreDataObject, FieldName fieldName,
         Func<IPossibleValueCollection, IPossibleValue> selectSuggestionFunc)
      {
         var coreField = coreDataObject[fieldName];
         // Fields below Editable are left untouched, so an initializer never overwrites a
         // read-only or hidden value.
         if(coreField.Right < FieldRight.Full)
         {
            return;
         }

         var suggestedValue = coreField.GetValue<ISuggestedValue>();
         var possibleValues = suggestedValue?.PossibleValues;
         // A missing suggested value or an empty list of possible values ends the method before
         // the selector runs, so the selector always receives at least one value.
         if(possibleValues == null || !possibleValues.Any())
         {
            return;
         }

         var successorSetting = selectSuggestionFunc(possibleValues);
         // The selector may return null to mean that no suggestion fits; the current value is then
         // kept.
         if(successorSetting != null)
         {
            suggestedValue.Set(successorSetting);
         }
      }

      /// <summary>
      /// The right check is left to the field's own CheckRightAndSetValue, unlike the user-value
      /// overloads below, which check it here.
      /// </summary>
      protected void CheckRightAndSetValue<TValueType>(ICoreDataObject coreDataObject, FieldName fieldName, TValueType value)
      {
         coreDataObject[fieldName].CheckRightAndSetValue(value);
      }

      protected void CheckRightAndSetUserValue(ICoreDataObject coreDataObject, FieldName fieldName, string username)
      {
         var coreField = coreDataObject[fieldName];
         if(coreField.Right < FieldRight.Full)
         {
            return;
         }

         // ReSharper disable once UnusedVariable
         var task = coreField.GetValue<IUserValue>().SetAsync(username);
      }

      protected void CheckRightAndSetUserValue(ICoreDataObject coreDataObject, FieldName fieldName, int oid)
      {
         var coreField = coreDataObject[fieldName];
         if(coreField.Right < FieldRight.Full)
         {
            return;
         }

         // ReSharper disable once UnusedVariable
         var task = coreField.GetValue<IUserValue>().SetAsync(oid);
      }

      protected void CheckRightAndSetTimeFieldWithFormatOption(ICoreDataObject coreDataObject, FieldName fieldName, DateTime value)
      {
         var coreField = coreDataObject[fieldName];
         // Only DateTime fields are set; a missing field, a missing definition or any other field
         // type is skipped without error.
         if(coreField?.Definition?.FieldType != Model.Data.FieldType.DateTime)
         {
            return;
         }

         var format = coreField.Definition.DateTimeFormatOption;
         // The value is cut to the field's format option before it is stored, so a stamp shown as
         // date only does not carry a hidden time of day.
         var truncated = DateTimeUtils.TruncateToFormat(value, format);

         CheckRightAndSetValue(coreDataObject, fieldName, truncated);
      }

   }
}
