using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
   /// <summary>
   ///    Sets optional values, which are set by question string parameters, corresponding to matchting
   ///    <see cref="CoreField">fields</see>.
   /// </summary>
   public class OptionalValuesInitializer : IDataObjectInitializer
   {
      #region Implementation of IDataObjectInitializer

      public Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
      {
		 // A null collection means no optional values were passed; the object then stays as the
		 // other initializers left it.
		 var optionalFields = initializationParameters.OptionalFields;
		 if (optionalFields == null)
            return Task.FromResult(true);

		 foreach (var kvp in optionalFields)
		 {
			// try to set the value. Ignore values for unknown fields or if the field is read-only
			coreDataObject[kvp.Key].CheckRightAndSetValue(kvp.Value);
		 }

		 return Task.FromResult(true);
      }

      #endregion
   }
}
