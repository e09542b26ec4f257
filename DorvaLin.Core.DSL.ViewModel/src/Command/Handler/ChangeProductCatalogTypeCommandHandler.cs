/*
 * Lets the user pick how a product catalog is shown by opening a popup list of choices built from
 * the context item the command was run on. ExecuteAsync asks the backend for the views of the
 * item's object type and passes them to CreateViewSelectionCommandList. That method puts an "all
 * products" entry first, then one entry per view, then a favorites entry when offline mode is on.
 * Each entry's command calls a load method on the same context item, so the popup only starts the
 * change and the context item carries it out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand("dorvalin.internal.change_product_catalog_type")]
	public class ChangeProductCatalogTypeCommandHandler : CommandHandler
	{
		private readonly IBackend _backend;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IWindowManager _windowManager;
		private readonly ISettings _settings;
		private readonly IDefinitionRepository _definitionRepository;

		public override int RepeatedExecutionDelayMSecs => 500;

		public ChangeProductCatalogTypeCommandHandler(IBackend backend, IPopupViewModelFactory popupViewModelFactory,
		                                              IWindowManager windowManager, ISettings settings,
		                                              IDefinitionRepository definitionRepository)
		{
			_backend = backend;
			_popupViewModelFactory = popupViewModelFactory;
			_windowManager = windowManager;
			_settings = settings;
			_definitionRepository = definitionRepository;
		}

		public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			// Without a product catalog context item there is nothing to load into, so the command
			// fails before any backend call or popup.
			if (!ExecutionContext.TryGetSourceObject(out IProductCatalogContextItem contextItem))
			{
				return CommandResult.Failure;
			}

			// Views are requested by the object type's name; an exception from the backend
			// propagates out of this await and no popup is shown.
			IViewObjectList viewObjectList = await _backend.GetViewList(contextItem.ObjectType.Name);

			var viewSelectionCommandList = CreateViewSelectionCommandList(contextItem, viewObjectList);
			// The popup's content is the command list itself, with a single close button and no
			// confirm button, since picking an entry runs its command directly.
			PopupViewModel popupViewModel = _popupViewModelFactory.CreateFromWidget(viewSelectionCommandList,
			                                                                       null,
			                                                                       Strings.ProductCatalogViewSelectionDialogCaption,
			                                                                       new List<DialogPopupButton> { new DialogPopupCloseButton() });

			// Success is returned as soon as the popup is shown, so the result does not reflect
			// which entry, if any, the user picks.
			_windowManager.ShowPopup(popupViewModel);

			return CommandResult.Success;
		}

		private CommandListViewModel CreateViewSelectionCommandList(IProductCatalogContextItem contextItem, IViewObjectList viewObjectList)
		{
			// One ProductViewCommandItem per view object, kept in the order the backend returned
			// them; the query is deferred until the list is enumerated.
			var commands = viewObjectList.Objects.Select(viewObject => CreateViewCommand(contextItem, viewObject));

			if (!_definitionRepository.Configuration.KeepServerOrderOfViews)
			{
				// OrderBy is stable, so views that CompareViews rates equal keep their server
				// order.
				commands = commands.OrderBy(viewCommand => viewCommand, Comparer<ProductViewCommandItem>.Create(CompareViews));
			}

			// Union removes duplicates by default equality; each item here is a new instance, so
			// none are dropped, and "all products" stays first.
			var commandItems = new ICommandItem[] { CreateShowAllCommand(contextItem) }.Union(commands);

			if (_settings.OfflineEnabled.Value)
			{
				// The favorites entry is appended last and only when offline mode is enabled.
				commandItems = commandItems.Union(new[] { CreateShowFavoritesCommand(contextItem) });
			}

			return new CommandListViewModel(commandItems);
		}

		/// <summary>
		/// Orders by view kind first and then by caption using the current culture and ignoring
		/// case; a null on either side counts as equal. For example, a view with no kind captioned
		/// "Z", a "list" view captioned "b" and a "HISTORY" view captioned "a" sort as Z, b, a,
		/// because their keys are 0, 1 and 2.
		/// </summary>
		private int CompareViews(ProductViewCommandItem left, ProductViewCommandItem right)
		{
			if (left == null || right == null)
			{
				return 0;
			}

			int diff = Comparer<int>.Default.Compare(GetTypeSortKey(left), GetTypeSortKey(right));
			if (diff == 0)
			{
				return StringComparer.CurrentCultureIgnoreCase.Compare(left.Caption, right.Caption);
			}
			return diff;
		}

		private int GetTypeSortKey(ProductViewCommandItem item)
		{
			// Views with no kind get key 0 and so sort before all other views.
			if (item?.ViewKind == null)
			{
				return 0;
			}

			// A kind of "history" in any casing gets key 2 and sorts after every other kind, which
			// gets key 1.
			return (string.Equals("history", item.ViewKind, StringComparison.OrdinalIgnoreCase)) ? 2 : 1;
		}

		private ICommandItem CreateShowAllCommand(IProductCatalogContextItem contextItem)
		{
			return new AllProductsCommandItem(contextItem);
		}

		private ICommandItem CreateShowFavoritesCommand(IProductCatalogContextItem contextItem)
		{
			return new FavoriteProductViewCommandItem(contextItem);
		}

		private ProductViewCommandItem CreateViewCommand(IProductCatalogContextItem contextItem, IViewObject viewObject)
		{
			return new ProductViewCommandItem(contextItem, viewObject);
		}

		private class AllProductsCommandItem : ICommandItem
		{
			/// <summary>
			/// Subscriptions are ignored because none of this item's properties change after
			/// construction.
			/// </summary>
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
			{
				add { }
				remove { }
			}

			public string Caption { get { return Strings.ProductCatalogAllProducts; } }
			public string Description { get; }
			public ICrossImage Icon { get; }
			public string RightIcon { get; }
			public ButtonStyle Style { get; }
			public ICommand ExecuteCommand { get; }
			public bool Enabled { get; }
			public bool Visibility { get { return true; } }

			public AllProductsCommandItem(IProductCatalogContextItem contextItem)
			{
				// Choosing this entry loads the whole catalog through the context item; Icon is
				// never set and stays null.
				ExecuteCommand = new AsyncCommand(contextItem.LoadAllProductsAsync);

				Description = string.Empty;
				RightIcon = string.Empty;
				Style = ButtonStyle.CAPTION;
				Enabled = true;
			}
		}

		private class ProductViewCommandItem : ICommandItem
		{
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
			{
				add { }
				remove { }
			}

			public string Caption { get; }
			public string Description { get; }
			public ICrossImage Icon { get; }
			public string RightIcon { get; }
			public ButtonStyle Style { get; }
			public ICommand ExecuteCommand { get; }
			public bool Enabled { get; }
			public bool Visibility { get { return true; } }
			public string ViewKind { get; }

			public ProductViewCommandItem(IProductCatalogContextItem contextItem, IViewObject viewObject)
			{
				// The caption is read from the view's name field and is also passed along when the
				// view is loaded.
				Caption = viewObject.GetField<string>(FieldNames.ViewObject.ViewName);
				ViewKind = viewObject.ViewKind;
				// The lambda captures this view object and caption, so each entry loads its own
				// view by GGUID.
				ExecuteCommand = new AsyncCommand(async () => await contextItem.LoadProductViewAsync(viewObject.GGUID, Caption));

				Description = string.Empty;
				RightIcon = string.Empty;
				Style = ButtonStyle.CAPTION;
				Enabled = true;
			}
		}

		private class FavoriteProductViewCommandItem : ICommandItem
		{
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
			{
				add { }
				remove { }
			}

			public string Caption { get { return Strings.FavoritesViewText; } }
			public string Description { get; }
			public ICrossImage Icon { get; }
			public string RightIcon { get; }
			public ButtonStyle Style { get; }
			public ICommand ExecuteCommand { get; }
			public bool Enabled { get; }
			public bool Visibility { get { return true; } }

			public FavoriteProductViewCommandItem(IProductCatalogContextItem contextItem)
			{
				// Choosing this entry loads the favorite products through the context item.
				ExecuteCommand = new AsyncCommand(contextItem.LoadFavoriteProductsAsync);

				Description = string.Empty;
				RightIcon = string.Empty;
				Style = ButtonStyle.CAPTION;
				Enabled = true;
			}
		}
	}
}
