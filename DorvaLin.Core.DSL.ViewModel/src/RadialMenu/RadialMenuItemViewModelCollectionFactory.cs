/*
 * Turns a radial-menu data source into menu item view models. A data object takes its context menu
 * items from its object type definition, while a view object takes a fixed list of offline mark
 * and unmark items. Each definition is resolved to a command definition and a handler under one
 * shared execution context. Definitions without a command definition or without a handler are left
 * out.
 */
using VelreRa.Extensions;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu
{
    public class RadialMenuItemViewModelCollectionFactory : IRadialMenuItemViewModelCollectionFactory
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly Framework.Command.ICommandHandlerFactory _commandHandlerFactory;
        private readonly Resource.ImageProviders.IImageProviders _imageProviders;

        /// <summary>
        /// Objects of these types get no menu items at all.
        /// </summary>
        private readonly ISet<LorleRix.DomainEntity.ObjectTypeName> _disabledObjectTypeNames = new HashSet<LorleRix.DomainEntity.ObjectTypeName>()
        {
            LorleRix.DomainEntity.ObjectTypeNames.Report
        };

        /// <summary>
        /// Fixed item definitions used for view objects in place of type-specific definitions.
        /// </summary>
        private readonly ContextMenuItemDefinition[] _viewContextMenuItems = new[]
        {
            new ContextMenuItemDefinition("smartdesign.base.menuitem_mark_offline", 1005),
            new ContextMenuItemDefinition("smartdesign.base.menuitem_unmark_offline", 1006)
        };

        public RadialMenuItemViewModelCollectionFactory(ICommandDefinitionRepository commandDefinitionRepository, Framework.Command.ICommandHandlerFactory commandHandlerFactory,
            IImageProviders imageProviders)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _imageProviders = imageProviders;
        }

        public IEnumerable<RadialMenuItemViewModel> CreateItems(IFormViewModel sourceForm, WidgetViewModel sourceWidget, IRadialMenuDataSource dataSource)
        {
            // A single execution context is shared by every item created for this menu.
            RadialMenuCommandExecutionContext commandExecutionContext = new RadialMenuCommandExecutionContext(sourceForm, sourceWidget, dataSource);

            // The data object is tried first, so a source that could supply both kinds of object
            // is treated as a data object.
            if (dataSource.TryGet(out ICoreDataObject coreDataObject))
            {
                return CreateItemsForCoreDataObject(coreDataObject, commandExecutionContext);
            }
            if (dataSource.TryGet(out Framework.Data.ICoreViewObject coreViewObject))
            {
                // The view object is only tested for presence; the fixed items do not depend on
                // it.
                return CreateItemsForCoreViewObject(commandExecutionContext);
            }

            return Enumerable.Empty<RadialMenuItemViewModel>();
        }

        private IEnumerable<RadialMenuItemViewModel> CreateItemsForCoreDataObject(ICoreDataObject coreDataObject, Framework.Command.ICommandExecutionContext commandExecutionContext)
        {
            // An object with no type definition, or of a disabled type such as Report, yields an
            // empty menu.
            if (coreDataObject?.ObjectTypeDefinition == null || _disabledObjectTypeNames.Contains(coreDataObject.ObjectTypeName))
            {
                return Enumerable.Empty<RadialMenuItemViewModel>();
            }

            IReadOnlyCollection<ContextMenuItemDefinition> contextMenuItemDefinitions = coreDataObject.ObjectTypeDefinition.ContextMenuItems;
            return CreateItems(contextMenuItemDefinitions, commandExecutionContext);
        }

        private IEnumerable<RadialMenuItemViewModel> CreateItemsForCoreViewObject(Framework.Command.ICommandExecutionContext commandExecutionContext)
        {
            return CreateItems(_viewContextMenuItems, commandExecutionContext);
        }

        private IEnumerable<RadialMenuItemViewModel> CreateItems(IEnumerable<ContextMenuItemDefinition> itemDefinitions, Framework.Command.ICommandExecutionContext commandExecutionContext)
        {
            if (itemDefinitions == null)
            {
                return Enumerable.Empty<RadialMenuItemViewModel>();
            }

            // Duplicate ids keep only their first definition, so the ids A, B, A give two items.
            // The query is lazy: CreateItem runs each time the result is enumerated, and null
            // items are dropped.
            return itemDefinitions.DistinctBy(definition => definition.Id)
                .Select(contextMenuItemDefinition => CreateItem(commandExecutionContext, contextMenuItemDefinition))
                .Where(radialMenuItemViewModel => radialMenuItemViewModel != null);
        }

        private RadialMenuItemViewModel CreateItem(Framework.Command.ICommandExecutionContext commandExecutionContext, ContextMenuItemDefinition contextMenuItemDefinition)
        {
            try
            {
                // An unknown id throws DefinitionNotFoundException, which is caught below and
                // turned into a skipped item.
                CommandDefinition commandDefinition = _commandDefinitionRepository.GetCommandDefinition(contextMenuItemDefinition.Id);
                Framework.Command.Handler.ICommandHandler commandHandler = _commandHandlerFactory.Create(commandDefinition, commandExecutionContext);
                // A null handler means the factory created no handler for this command in the
                // current context, so no item is shown.
                if (commandHandler == null)
                {
                    return null;
                }

                // Icons are resolved through the passed delegate with default icon options.
                return new RadialMenuItemViewModel(commandDefinition, contextMenuItemDefinition, commandHandler, icon => _imageProviders.GetIconImage(icon, IconImageOptions.Default));
            }
            catch (DefinitionNotFoundException)
            {
                return null;
            }
        }
    }
}
