/*
 * Removes an object's offline favourite mark for the internal and menu-item unmark command ids. It
 * is the mirror of the mark handler: it is available only while the base class finds the object to
 * be a current favourite, and it calls the favorizing handler's Unfavorize for either a data or a
 * view object. The base class does every other availability check and all dispatch.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand("dorvalin.internal.UnmarkOffline")]
	[HandlerForCommand("smartdesign.base.menuitem_unmark_offline")]
	public class OfflineUnmarkCommandHandler : OfflineMarkUnmarkCommandHandlerBase
	{
		public OfflineUnmarkCommandHandler([NotNull] ISettings settings, [NotNull] IFavorizingService favorizingService,
			[NotNull] IFavorizingHandler favorizingHandler, [NotNull] ILocalBackend localBackend, [NotNull] IFeatureSet featureSet,
			[NotNull] IDataObjectRepository dataObjectRepository)
			: base(settings, favorizingService, favorizingHandler, localBackend, featureSet, dataObjectRepository)
		{
		}

		/// <summary>
		/// Passing the state through unchanged means a favourite lookup that failed with a backend
		/// error (read as false) hides unmark.
		/// </summary>
		protected override bool IsAvailableForFavoriteState(bool isCurrentFavorite)
		{
			return isCurrentFavorite;
		}

		protected override async Task ExecuteForCoreDataObjectAsync(ICoreDataObject coreDataObject)
		{
			await FavorizingHandler.Unfavorize(coreDataObject);
		}

		protected override async Task ExecuteForCoreViewObjectAsync(ICoreViewObject coreViewObject)
		{
			await FavorizingHandler.Unfavorize(coreViewObject);
		}
	}
}
