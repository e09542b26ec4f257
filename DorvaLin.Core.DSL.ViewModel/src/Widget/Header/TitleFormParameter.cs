/*
 * A form parameter that carries a title string fixed at construction.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class TitleFormParameter : Framework.Form.IFormParameter
    {
        public string Title { get; }

        public TitleFormParameter(string title)
        {
            Title = title;
        }
    }
}
