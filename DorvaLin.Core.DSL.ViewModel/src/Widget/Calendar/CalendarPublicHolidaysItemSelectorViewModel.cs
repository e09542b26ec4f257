/*
 * A multiple-choice selector item titled with the public-holidays calendar type string, passing
 * null as the third base argument and forwarding selection to the given command.
 */
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarPublicHolidaysItemSelectorViewModel : MultipleChoiceSelectorItemViewModel
    {
        public CalendarPublicHolidaysItemSelectorViewModel(bool selected, ICommand onItemSelectedCommand) 
            : base(selected, Strings.CalendarTypePublicHolidays, null, onItemSelectedCommand)
        {
        }
    }
}
