/*
 * Holds a command's form state, intent type and page count. CreateOverriddenIntent copies these
 * into a new definition with the same Id, and a widget's IntentProperty can replace any of them.
 */
using System;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Intent
{
    public class IntentDefinition : BaseCommandDefinition
    {
        #region Public Properties

        public FormState Mode { get; set; }
        public IntentType Type { get; set; }
        public int PagesToKeep { get; set; }

        #endregion

        #region Public Constructors

        public IntentDefinition(string id) : base(id)
        {
        }

        public IntentDefinition(string id, FormState mode, IntentType type, int pagesToKeep) : this(id)
        {
            Mode = mode;
            Type = type;
            PagesToKeep = pagesToKeep;
        }

        #endregion

        /// <summary>
        /// Each null property on intentProperty falls back to this instance's value. For example, a
        /// null PagesToKeep with a stored 2 keeps 2, while 0 replaces it. This instance is left
        /// unchanged, and a null intentProperty throws NullReferenceException.
        /// </summary>
        public IntentDefinition CreateOverriddenIntent(IntentProperty intentProperty)
        {
            var intentActionOverrided = new IntentDefinition(Id)
            {
                Mode = intentProperty.Mode ?? Mode,
                PagesToKeep = intentProperty.PagesToKeep ?? PagesToKeep,
                Type = intentProperty.Type ?? Type
            };
            return intentActionOverrided;
        }
    }
}
