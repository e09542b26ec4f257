using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Form
{ // class FormModifierAttribute

    /// <summary>
    ///   The FormModifierAttribute can be used to decorate a type that implements the interface IFormModifier.
    /// </summary>
    public class FormModifierAttribute : AppConstructAttribute
    { // class FormModifierAttribute
        /// <summary>
        ///   Initializes a new instance of the <see cref="FormModifierAttribute"/>.
        /// </summary>
        public FormModifierAttribute()
        { // ctor
        } // ctor
    } // class FormModifierAttribute

}
