using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Defines a Field on one of the Detail, Edit or New forms
    /// </summary>
    /// <typeparam name="T">The type of the value this ViewModel works with</typeparam>
    public interface IFieldViewModel<T> : IFieldViewModel, ICaptionedWidgetViewModel, IBaseViewModel
    {
        /// <summary>
        /// Typed value of the field, so the view model works with T.
        /// </summary>
        T Value { get; set; }
    }
}
