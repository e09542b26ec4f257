/*
 * Base for launcher entries; it declares the data each entry exposes and derives a label text
 * color from the entry color.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.App
{
   public abstract class AppViewModel : BaseViewModel
   {
      private const double MINIMUM_CONTRAST_RATIO = 1.5;
      public abstract string Id { get; }
      public abstract string Name { get; }
      public abstract ICrossImage Icon { get; }
      public abstract Color Color { get; }
      public abstract bool Visible { get; }

      public abstract AppReference ToAppReference();

      /// <summary>
      /// Light text is used when its contrast against the entry color is at least 1.5, otherwise
      /// dark text; for example, a ratio of 1.2 selects dark.
      /// </summary>
      public Color TextColor =>
            Colors.AppLauncherLabelTextLight.ContrastRatio(Color) >= MINIMUM_CONTRAST_RATIO
                  ? Colors.AppLauncherLabelTextLight
                  : Colors.AppLauncherLabelTextDark;
   }
}
