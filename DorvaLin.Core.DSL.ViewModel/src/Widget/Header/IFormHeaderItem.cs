/*
 * Declares a form header item that reports its alignment.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IFormHeaderItem
    {
        Alignment Alignment { get; }
    }
}
