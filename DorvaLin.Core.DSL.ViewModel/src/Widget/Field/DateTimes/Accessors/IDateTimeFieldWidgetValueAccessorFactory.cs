/*
 * Declares a factory that builds a date-time value accessor for one field of a data object.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public interface IDateTimeFieldWidgetValueAccessorFactory
    {
        IDateTimeFieldWidgetValueAccessor Create(ICoreDataObject coreDataObject, ICoreField coreField);
    }
}
