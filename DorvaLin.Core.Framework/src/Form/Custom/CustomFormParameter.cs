/*
 * Carries an optional intent type as a form parameter; it is null when no intent type is given.
 */
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.Framework.Form.Custom
{
    public class CustomFormParameter : IFormParameter
    {
        public IntentType? IntentType { get; }

        public CustomFormParameter(IntentType? intentType = null)
        {
            IntentType = intentType;
        }
    }
}
