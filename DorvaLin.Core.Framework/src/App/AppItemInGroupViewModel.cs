/*
 * Places an existing app item inside a group. Every display property is read live from the wrapped
 * item, so changes to the item show through. Only the reference differs, because it carries the
 * parent group id.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.App
{
   public class AppItemInGroupViewModel : AppViewModel
   {
      public override string Id => _originalAppItemViewModel.Id;
      public override string Name => _originalAppItemViewModel.Name;
      public override ICrossImage Icon => _originalAppItemViewModel.Icon;
      public override Color Color => _originalAppItemViewModel.Color;
      public override bool Visible => _originalAppItemViewModel.Visible;

      private readonly AppItemViewModel _originalAppItemViewModel;
      private readonly string _parentGroupId;

      public AppItemInGroupViewModel(AppItemViewModel originalAppItemViewModel, string parentGroupId)
      {
         _originalAppItemViewModel = originalAppItemViewModel;
         _parentGroupId = parentGroupId;
      }

      public override AppReference ToAppReference()
      {
         // Passing the group id makes ReferenceId produce "appId:groupId" instead of the bare app
         // id.
         return AppReference.CreateFromAppId(Id, _parentGroupId);
      }
   }
}
