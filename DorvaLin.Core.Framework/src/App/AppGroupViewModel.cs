/*
 * Turns an app group into a launcher entry, built from a network group definition or from a bare
 * name. It is always visible, uses the fixed in-app selector color, and converts to a group
 * reference by its Id.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.InApp.Network;

namespace DorvaLin.Core.Framework.App
{
   public sealed class AppGroupViewModel : AppViewModel
   {
      public override string Id { get; }
      public override string Name { get; }
      public override ICrossImage Icon { get; }
      public override Color Color { get; } = Colors.InAppSelector;

      public override bool Visible => true;

      public AppGroupViewModel(AppNetworkGroupItemDefinition groupItemDefinition, ICrossImage icon)
      {
         Id = groupItemDefinition.Id;
         Name = groupItemDefinition.DisplayName;
         Icon = icon;
      }

      /// <summary>
      /// This constructor leaves Id null, so ToAppReference yields a group reference whose Id is
      /// null.
      /// </summary>
      public AppGroupViewModel(string name, ICrossImage icon)
      {
         Name = name;
         Icon = icon;
      }

      public override AppReference ToAppReference()
      {
         return AppReference.CreateFromGroupId(Id);
      }
   }
}
