/*
 * Creates the text value accessor for a core field.
 */
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.Framework.Data.Text
{
    internal interface ITextValueAccessorFactory
    {
        ITextValue Create(ICoreField coreField);
    }
}
