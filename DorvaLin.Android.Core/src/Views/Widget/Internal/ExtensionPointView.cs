/*
 * Empty placeholder view for ExtensionPointViewModel with no drawing or binding code, marked only
 * as an inlined child owner.
 */
using Android.Content;
using Android.Views;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(ExtensionPointViewModel))]
  public class ExtensionPointView : View, IInlinedChildOwnerWidgetView
  {
    public ExtensionPointView(Context context) : base(context){}
  }
}
