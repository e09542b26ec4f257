/*
 * Marks a record or view object as an offline favourite, serving both the internal and the
 * menu-item command ids. It supplies the two hooks the shared base needs: it is offered only while
 * the object is not yet a favourite, and when run it passes the resolved object to the favorizing
 * handler's Favorize. The base class does all the availability checks and source-object resolution
 * before either hook runs.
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
	[HandlerForCommand("dorvalin.internal.MarkOffline")]
	[HandlerForCommand("smartdesign.base.menuitem_mark_offline")]
	public class OfflineMarkCommandHandler : OfflineMarkUnmarkCommandHandlerBase
	{
		public OfflineMarkCommandHandler([NotNull] ISettings settings, [NotNull] IFavorizingService favorizingService,
			[NotNull] IFavorizingHandler favorizingHandler, [NotNull] ILocalBackend localBackend, [NotNull] IFeatureSet featureSet,
			[NotNull] IDataObjectRepository dataObjectRepository) : base(settings, favorizingService, favorizingHandler,
			localBackend, featureSet, dataObjectRepository)
		{
		}

		/// <summary>
		/// The base class calls this last, after the offline setting and type checks have passed.
		/// Returning the negation means a lookup that failed with a backend error (read as "not a
		/// favourite") still leaves marking available.
		/// </summary>
		protected override bool IsAvailableForFavoriteState(bool isCurrentFavorite)
		{
			return !isCurrentFavorite;
		}

		protected override async Task ExecuteForCoreDataObjectAsync(ICoreDataObject coreDataObject)
		{
			await FavorizingHandler.Favorize(coreDataObject);
		}

		protected override async Task ExecuteForCoreViewObjectAsync(ICoreViewObject coreViewObject)
		{
			await FavorizingHandler.Favorize(coreViewObject);
		}
	}
}
