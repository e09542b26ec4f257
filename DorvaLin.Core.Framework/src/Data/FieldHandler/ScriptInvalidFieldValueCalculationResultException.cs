/*
 * Script error for an automatic field calculation whose result cannot be stored, with the detail
 * appended to a fixed prefix.
 */
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public class ScriptInvalidFieldValueCalculationResultException : ScriptException
    {
        public ScriptInvalidFieldValueCalculationResultException(string message)
            : base($"Automatic field calculation script returned an invalid result: {message}")
        {
        }
    }
}
