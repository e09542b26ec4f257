/*
 * Tells whether a script data context is a form or a data object.
 */
namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
   public enum ScriptDataContextType
   {
      Form,
      DataObject,
   }
}
