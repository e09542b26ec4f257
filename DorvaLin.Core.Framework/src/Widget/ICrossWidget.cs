/*
 * A view that exposes its view model and flags for whether it is a filler and whether it is
 * resizable.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget
{
   public interface ICrossWidget : ICrossView
   {
      IBaseViewModel ViewModel { get; }
      bool IsFiller { get; }
      bool IsResizable { get; }
   }
}
