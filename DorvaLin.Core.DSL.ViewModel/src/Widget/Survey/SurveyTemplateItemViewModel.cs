/*
 * A custom toolbar button subclass whose constructor passes style, icon and command unchanged to
 * the base class, adding no state or behavior of its own.
 */
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Survey
{
	public class SurveyTemplateItemViewModel : CustomToolbarButtonViewModel
    {
        public SurveyTemplateItemViewModel(ButtonStyle style, ICrossImage icon, ICommand command)
            : base(style, icon, command)
        {

        }
    }
}
