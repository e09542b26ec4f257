/*
 * Exposes one in-app definition as a launcher entry, reading id, name, color and visibility from
 * the definition on each access.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.Framework.App
{
   public sealed class AppItemViewModel : AppViewModel
   {
      public override string Id => _definition.Id;
      /// <summary>
      /// A missing translation gives an empty name, never null.
      /// </summary>
      public override string Name => _definition.Name?.TranslationValue ?? string.Empty;
      public override ICrossImage Icon { get; }
      /// <summary>
      /// Without an explicit color, the current theme picks one from the app id.
      /// </summary>
      public override Color Color => _definition.Color ?? DorvaLin.Core.Base.Theming.Theme.Current.GetInAppColor(_definition.Id);
      /// <summary>
      /// Only standalone apps are shown.
      /// </summary>
      public override bool Visible => _definition.Standalone;

      private readonly InAppDefinition _definition;

      public AppItemViewModel(InAppDefinition inAppDefinition, ICrossImage appIconImage)
      {
         _definition = inAppDefinition;
         Icon = appIconImage;
      }

      public override AppReference ToAppReference()
      {
         return AppReference.CreateFromAppId(Id);
      }
   }
}
