using System.Threading.Tasks;
using VelreRa.Util;
using JetBrains.Annotations;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util {
   public static class SavingDataObjectUtils {
      /// <summary>
      /// Move the contents of dirty formatted text fields to the associated ordinary text fields.
      /// 
      /// For now we don't store the contents of formatted text fields on the server so we need to get the
      /// contents up to the server via the server back end that will only accept simple strings, not 
      /// formatted text (i.e. HTML).
      /// </summary>
      /// <param name="savingDataObject">Data object to check for dirty formatted text fields.</param>
      [ItemCanBeNull]
      public static async Task MoveDirtyFormattedTextContentsToFields([NotNull] ISavingDataObject savingDataObject) {
         // Stays false when there are no dirty fields, so an empty set leaves the dirty collection
         // untouched.
         var dataChanged = false;
         foreach (var kv in savingDataObject.DirtyFormattedTextFields) {
            // The stream is disposed after each field, so only one file is held open at a time.
            using (var stream = await kv.Value.File.ReadStreamAsync()) {
               savingDataObject.SetField(kv.Key.GetFormattedContentFieldName(), HexStringStreamConverter.ConvertToHexString(stream));
               dataChanged = true;
            }
         }

         // Clearing happens only after every field was copied; if a read throws, the dirty fields
         // remain and the next save retries them.
         if (dataChanged) {
            savingDataObject.ClearDirtyFormattedTextFields();
         }
      }
   }
}
