/*
 * Internal form view model contract that adds setup from a definition and navigation source,
 * assignment of a header and root widget, and access to that source.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Core.Framework.Form
{
   internal interface IInternalFormViewModel : IFormViewModel, IBaseViewModel
   {
      FormNavigationSource Source { get; }
      void Initialize(FormDefinition formDefinition, FormNavigationSource source);
      void SetContents(HeaderViewModel header, WidgetViewModel rootWidget);
   }
}
