using System;

namespace DorvaLin.Core.Framework.Scripting.Evaluators
{
    [Flags]
    public enum ScriptEvaluatorOptions
    {

        /// <summary>
        /// Default leaves change listening on; DisableChangeListening is the only other bit.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// property will be evaluated once only, changes won't trigger reevaluation of the property, e.g. in lifecycle-mode (i.e a scripted property is used in a child form)
        /// </summary>
        DisableChangeListening = 0x01,

    }
}
