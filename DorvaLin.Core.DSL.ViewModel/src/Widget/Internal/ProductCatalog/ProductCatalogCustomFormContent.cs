using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal.ProductCatalog;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    /// <summary>
    /// Defines the modal form on the product catalog widget.
    /// </summary>
    public class ProductCatalogCustomFormContent : ICustomFormContent
    {
        #region Fields

        /// <summary>
        /// Stores the logger.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<ProductCatalogCustomFormContent>();

        /// <summary>
        /// Gets the command to change the product catalog type.
        /// </summary>
        private const string COMMANDID_CHANGE_TYPE = "dorvalin.internal.change_product_catalog_type";

        /// <summary>
        /// Defines the name of the product catalog list widget.
        /// </summary>
        private const string NAME_LIST_WIDGET = "productCatalogList";

        /// <summary>
        /// Defines the name of the context item of the product catalog.
        /// </summary>
        private const string NAME_CONTEXTITEM = "productMD";

        /// <summary>
        /// Stores the object type definition repository.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// Stores the instance to backend.
        /// </summary>
        private readonly IBackend _backend;

        /// <summary>
        /// Stores the instance to local backend.
        /// </summary>
        private readonly ILocalBackend _localBackend;

        /// <summary>
        /// Stores the instance to core data object factory.
        /// </summary>
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        /// <summary>
        /// Stores the instance to opportunity position helper.
        /// </summary>
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;

        /// <summary>
        /// Stores the data object repository.
        /// </summary>
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Stores the window manager.
        /// </summary>
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Stores the main thread dispatcher.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Stores the opportunity source core data object.
        /// </summary>
        private readonly ICoreDataObject _sourceOpportunityCoreDataObject;

        /// <summary>
        /// Indicates whether source opportunity core data object is an editing object.
        /// </summary>
        private readonly bool _sourceOpportunityIsEditingObject;

        /// <summary>
        /// Indicates whether the position tree is external.
        /// </summary>
        private readonly bool _positionTreeIsExternal;

        /// <summary>
        /// Stores the host custom form.
        /// </summary>
        private ICustomForm _customForm;

        /// <summary>
        /// Stores the opportunity core data object.
        /// </summary>
        private ICoreDataObject _opportunityCoreDataObject;

        /// <summary>
        /// Stores the opportunity position tree.
        /// </summary>
        private IOpportunityPositionTree _positionTree;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductCatalogCustomFormContent"/> class.
        /// </summary>
        /// <param name="objectTypeDefinitionRepository">The instance to object type definition repository.</param>
        /// <param name="backend">The instance to backend.</param>
        /// <param name="localBackend">The instance to local backend.</param>
        /// <param name="coreDataObjectFactory">The instance to core data object factory.</param>
        /// <param name="opportunityPositionHelper">The instance to opportunity position helper.</param>
        /// <param name="dataObjectRepository">The instance to data object repository.</param>
        /// <param name="windowManager">The instance to window manager.</param>
        /// <param name="mainThreadDispatcher">The instance to main thread dispatcher.</param>
        /// <param name="opportunityCoreDataObject">The opportunity core data object for creating opportunity position.</param>
        /// <param name="opportunityPositionTree">The opportunity position tree for creating new opportunity position.</param>
        public ProductCatalogCustomFormContent(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackend backend,
            ILocalBackend localBackend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IOpportunityPositionHelper opportunityPositionHelper,
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager,
            IMainThreadDispatcher mainThreadDispatcher,
            ICoreDataObject opportunityCoreDataObject,
            IOpportunityPositionTree opportunityPositionTree = null)
        {
            this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            this._backend = backend;
            this._localBackend = localBackend;
            this._coreDataObjectFactory = coreDataObjectFactory;
            this._opportunityPositionHelper = opportunityPositionHelper;
            this._dataObjectRepository = dataObjectRepository;
            this._windowManager = windowManager;
            this._mainThreadDispatcher = mainThreadDispatcher;
            this._sourceOpportunityCoreDataObject = opportunityCoreDataObject;
            // The editing flag is read once, at construction. It decides whether Configure clones
            // the opportunity and which toolbar buttons are shown, so later changes to the source
            // object do not switch modes.
            this._sourceOpportunityIsEditingObject = opportunityCoreDataObject.IsEditingObject;
            this._positionTree = opportunityPositionTree;
            // An external tree records ownership. OnFormUnloading uses this flag to leave the
            // caller's tree undisposed.
            this._positionTreeIsExternal = this._positionTree != null;
        }
        #endregion

        #region Implementation of ICustomFormContent

        /// <summary>
        /// Configures the modal form.
        /// </summary>
        /// <param name="configurator">The instance to configurator of the custom form contract.</param>
        public void Configure(ICustomFormConfigurator configurator)
        {
            // An opportunity that is not being edited is cloned for editing. New positions then go
            // onto the copy, and the source object stays unchanged until SaveAsync writes the copy
            // back. If the source is already an editing object, positions go straight onto it, and
            // saving is left to whoever owns that edit.
            this._opportunityCoreDataObject = this._sourceOpportunityIsEditingObject
                ? this._sourceOpportunityCoreDataObject
                : this._coreDataObjectFactory.CloneForEditing(this._sourceOpportunityCoreDataObject);
            var contextItem = new ProductCatalogContextItem(
                this._objectTypeDefinitionRepository,
                this._backend,
                this._localBackend,
                this._coreDataObjectFactory,
                this._opportunityCoreDataObject);
            // The context item must be initialized before it is registered as the primary context
            // item below, because the list widget reads its data from it.
            contextItem.Initialize(new MassDataContextItemDefinition());

            // The list widget and the search field are linked only by NAME_LIST_WIDGET, and the
            // list's data source only by NAME_CONTEXTITEM. Renaming one side breaks that link.
            configurator
                .WithEventHandler<FormLoadingEvent>(loadingEvent => this.AddTitleCommand(loadingEvent.Form))
                .WithFormParameter(new ProductCatalogFormParameter(this.AddPositionFromProductAsync))
                .WithWidgetInHeader(
                    new TitleDefinition()
                    {
                        Caption = null
                    })
                .WithPrimaryContextItem(NAME_CONTEXTITEM, contextItem)
                .WithRootWidget(() =>
                    configurator.AddVerticalLayoutWidget(
                        () =>
                            configurator.AddWidget(
                                new SearchFieldWidgetDefinition()
                                {
                                    TargetViewer = NAME_LIST_WIDGET,
                                    HideTargetViewerWhenEmpty = false
                                }),
                        () =>
                            configurator.AddWidget(
                                new ProductCatalogListDefinition
                                {
                                    Name = NAME_LIST_WIDGET,
                                    DataSource = new MassDataContextItemProperty(NAME_CONTEXTITEM)
                                })));

            // An editing source is saved by its owner, so this form offers only Close. Otherwise
            // Cancel drops the clone and Apply saves it.
            if (this._sourceOpportunityIsEditingObject)
            {
                configurator.WithToolbarButton(
                    Alignment.RIGHT,
                    new SimpleCommand(this.Close),
                    Strings.DialogClose);
            }
            else
            {
                configurator
                    .WithToolbarButton(
                        Alignment.RIGHT,
                        new SimpleCommand(this.Close),
                        Strings.DialogCancel)
                    .WithToolbarButton(
                        Alignment.LEFT,
                        new AsyncCommand(this.SaveAsync),
                        Strings.OpportunityPositionEditApplyCaption,
                        true);
            }
        }

        /// <summary>
        /// Called when the host custom form is created.
        /// </summary>
        /// <param name="customForm">The created custom form.</param>
        public void OnFormCreated(ICustomForm customForm)
        {
            // The form reference is needed by SaveAsync for progress tracking and by Close for
            // dismissal.
            this._customForm = customForm;
        }

        /// <summary>
        /// Called when the host custom form is unloading.
        /// </summary>
        public void OnFormUnloading()
        {
            // A tree passed in by the caller belongs to the caller and stays alive after the form
            // closes. Only a tree this form built itself in CreatePositionTreeAsync is disposed
            // here.
            if (!this._positionTreeIsExternal)
                this._positionTree?.Dispose();
            // Both references are cleared so that no further position additions or dismissals
            // reach a form that has unloaded.
            this._positionTree = null;
            this._customForm = null;
        }

        /// <summary>
        /// Adds a command to title widget.
        /// </summary>
        /// <param name="formViewModel">View model of the host form.</param>
        /// <returns><see cref="Task"/>.</returns>
        private Task AddTitleCommand(IFormViewModel formViewModel)
        {
            // The title, if present, becomes tappable and runs the change-type command. A missing
            // header or title is skipped silently.
            formViewModel.Header?.Children.OfType<TitleViewModel>().FirstOrDefault()?.SetTapCommand(COMMANDID_CHANGE_TYPE);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds position from selected product.
        /// </summary>
        /// <param name="productCoreDataObject">The <see cref="ICoreDataObject"/> of selected product.</param>
        /// <param name="quantity">The quantity of the product.</param>
        /// <returns>A task with result is the created position, or null if none was created.</returns>
        private async Task<IDependentCoreDataObject> AddPositionFromProductAsync(
            ICoreDataObject productCoreDataObject,
            decimal quantity)
        {
            try
            {
                var newPositionCoreDataObject = await this._opportunityPositionHelper.CreateNewPositionFromProductAsync(
                    this._opportunityCoreDataObject,
                    productCoreDataObject,
                    quantity);
                // The helper can return null without an exception. In that case nothing is added
                // to the tree.
                if (newPositionCoreDataObject != null)
                {
                    await this.OnPositionCreatedFromProductCatalogAsync(newPositionCoreDataObject);
                }
                return newPositionCoreDataObject;
            }
            catch (OpportunityPositionProductAssociationException ex)
            {
                // A failed product association is shown to the user instead of being thrown. The
                // generic message is used when the exception carries no text. A null return tells
                // the caller that no position was created.
                await this._windowManager.ShowDialogAsync(
                    Strings.DialogHintTitle,
                    string.IsNullOrEmpty(ex.ErrorMessageToDisplay)
                        ? Strings.ErrorMessageUnknownError
                        : ex.ErrorMessageToDisplay);
                return null;
            }
        }

        /// <summary>
        /// Handles the event when new position is created from product catalog.
        /// </summary>
        /// <param name="newPositionCoreDataObject">The new position core data object.</param>
        /// <returns>A task.</returns>
        private async Task OnPositionCreatedFromProductCatalogAsync(IDependentCoreDataObject newPositionCoreDataObject)
        {
            // OnBeforeSaveAsync runs before the position is added to the tree, so the tree
            // receives the position in its prepared state.
            await newPositionCoreDataObject.OnBeforeSaveAsync();
            // The tree is created lazily, when the first position is created. If the opportunity
            // has no dependent collection for this position type, it stays null. The next creation
            // then tries again, and the position is still returned but not added to any tree.
            if (this._positionTree == null)
            {
                this._positionTree = await this.CreatePositionTreeAsync(newPositionCoreDataObject.ObjectType);
            }
            // Adding to the tree is marshalled to the main thread, because the tree is used by the
            // UI. The null check is repeated inside because OnFormUnloading can clear the field
            // while this call is waiting.
            await this._mainThreadDispatcher.InvokeAsync(() =>
            {
                this._positionTree?.Add(newPositionCoreDataObject);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Creates the opportunity position tree.
        /// </summary>
        /// <param name="positionObjectType">The opportunity position object type.</param>
        /// <returns>A task with result is the created position tree.</returns>
        private async Task<IOpportunityPositionTree> CreatePositionTreeAsync(ObjectType positionObjectType)
        {
            if (!this._opportunityCoreDataObject.DependentObjects.TryGetDependentObjectCollection(
                positionObjectType,
                out ICoreDependentObjects dependentObjectCollection))
            {
                // A null result here means no tree. The caller tolerates this.
                return null;
            }
            // The collection is loaded before the tree is built, so that the tree includes the
            // existing positions and not only the new ones.
            await dependentObjectCollection.EnsureLoadedAsync();
            return await this._opportunityPositionHelper.CreatePositionTreeAsync(dependentObjectCollection);
        }

        /// <summary>
        /// Saves the changes in product catalog.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        private async Task SaveAsync()
        {
            try
            {
                // The repository is updated only for the clone, which is the non-editing case. The
                // null check covers a save that happens before Configure has run.
                if (!this._sourceOpportunityIsEditingObject && this._opportunityCoreDataObject != null)
                {
                    await this._customForm?.ProgressTracker.ExecuteAsync(async () =>
                        await this._dataObjectRepository.UpdateAsync(this._opportunityCoreDataObject, true, null));
                }
                // The form closes only after a successful update. On failure the catch leaves the
                // form open, so the user can retry or cancel.
                this.Close();
            }
            catch (Exception ex)
            {
                // Every failure from the update, including progress-tracker errors, ends up here
                // as a logged error and a generic save-failed dialog.
                Logger.Error("Failed to save the opportunity from the product catalog.", ex);
                await this._windowManager.ShowDialogAsync(
                    Strings.DialogHintTitle,
                    Strings.ErrorMessageSaveFailed);
            }
        }

        /// <summary>
        /// Closes the modal form.
        /// </summary>
        private void Close()
        {
            // Dismissal is fire-and-forget, so Close returns at once. If the form was never
            // created or has already unloaded, it does nothing.
            this._customForm?.DismissAsync(null).Forget();
        }
        #endregion
    }
}
