/*
 * Builds parent rows through two overloads. A linked parent becomes a ParentsListItemViewModel
 * that takes the remove command and image loader provider. A bare object type becomes an
 * EmptyParentsListItemViewModel that takes the definition repository and mandatory flag. Both
 * kinds share the icon name repository held here.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	public sealed class ParentsListItemViewModelFactory : IParentsListItemViewModelFactory
	{
		private readonly IIconNameRepository _iconNameRepository;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IImageLoaderProvider _imageLoaderProvider;

        public ParentsListItemViewModelFactory(IIconNameRepository iconNameRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageLoaderProvider imageLoaderProvider)
		{
			_iconNameRepository = iconNameRepository;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_imageLoaderProvider = imageLoaderProvider;
		}

		/// <summary>
		/// Used for parents that already exist; the supplied remove command is bound into the row's
		/// RemoveTargetCommand.
		/// </summary>
		public ParentsListItemViewModelBase CreateItemViewModel(ICorePrimaryLinkParent primaryLinkParent, SimpleCommand<ICorePrimaryLinkParent> removeLinkItemCommand)
		{
			return new ParentsListItemViewModel(primaryLinkParent, _iconNameRepository, removeLinkItemCommand, _imageLoaderProvider);
		}

		/// <summary>
		/// Used for allowed types with no linked parent, as AddExtraLines does when it fills gaps.
		/// </summary>
		public ParentsListItemViewModelBase CreateItemViewModel(ObjectType objectType, bool isMandatory)
		{
			return new EmptyParentsListItemViewModel(objectType, _iconNameRepository, _objectTypeDefinitionRepository, isMandatory);
		}
	}
}
