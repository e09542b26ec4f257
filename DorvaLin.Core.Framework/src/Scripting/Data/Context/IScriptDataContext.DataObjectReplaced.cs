/*
 * Signature for script handlers notified that the data object behind a script data context was
 * replaced.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Data.Context;

namespace DorvaLin.Core.Framework.Scripting.Data.Context
{
   public delegate void ScriptCoreDataObjectReplacedEventHandler(IScriptDataContext scriptDataContext,
                                                                 ScriptCoreDataObjectReplacedEventArgs eventArgs);
}
