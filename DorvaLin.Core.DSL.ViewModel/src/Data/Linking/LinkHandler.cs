/*
 * Turns the result of a link-picking modal form into a link between records. If an existing record
 * was picked, it is linked to the form's primary record. If a new record was requested, it is
 * created and initialized, then either opened in an edit form, where the link is made once that
 * form is dismissed, or saved at once and linked. If the card scanner was chosen, the scanner
 * opens with the source record as its link target. Every link is written by adding it to an
 * editing copy of the source record and saving that copy through the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
	public class LinkHandler: ILinkHandler
	{
		private readonly INavigationService _navigationService;
		private readonly ICardScannerOpeningService _cardScannerOpeningService;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDataObjectRepository _dataObjectRepository;

		private static readonly ILogger Logger = LogManager.Get<LinkHandler>();

		public LinkHandler(IDataObjectRepository dataObjectRepository, ICoreDataObjectFactory coreDataObjectFactory, 
			INavigationService navigationService, ICardScannerOpeningService cardScannerOpeningService)
		{
			_dataObjectRepository = dataObjectRepository;
			_coreDataObjectFactory = coreDataObjectFactory;
			_navigationService = navigationService;
			_cardScannerOpeningService = cardScannerOpeningService;
		}

		/// <summary>
		/// Returns the created record only on the new-object path with no form; every other path
		/// returns null, including the deferred creation after dismiss.
		/// </summary>
		public async Task<ICoreDataObject> HandleLinkToResponse(IFormViewModel formViewModel, 
			ModalFormResult modalFormResult, ILinkCommandParameters linkCommandParameters, IDictionary<FieldName, object> initialFieldValues = null, CancellationTokenSource cancellationTokenSource = null)
		{
			// A cancelled result returns before any subtype check, so nothing is created or linked
			// whatever the result's concrete type.
			if (modalFormResult.Type == ModalFormResultType.Cancelled)
			{
				return null;
			}

			if (modalFormResult is DataObjectModalFormResult)
			{
				// Passing false lets CreateLink fall back to the general link definition when no
				// attributed definition resolves.
				await CreateLink(formViewModel, modalFormResult, linkCommandParameters, false);
			}
			else if (modalFormResult is NewDataObjectModalFormResult)
			{
				// We have to wait until the source form is completely removed.
				// This is important when we navigate to an external application which causes the application
				// (and thus the most recent form) to be removed from the background. 
				// This could happen when the user navigates to the address book by clicking on an e-mail address.
				// We cannot use OnAfterNavigateToFormCompleted
				// because after the new form completed the editing of the new "sub-object", may the form could
				// stay visible and needs to be not dismissed or removed.
				if (formViewModel == null)
				{
					// With no form there is nothing to dismiss, so the record is created now and
					// handed back to the caller. This call also forwards the cancellation source
					// to the save.
					return await CreateNewDataObject(null, modalFormResult,
						linkCommandParameters, initialFieldValues, cancellationTokenSource);
				}
				else
				{
					// Assigning replaces any handler already set on the result, and the record
					// created later is not returned to this method's caller.
					modalFormResult.OnAfterDismiss = async () =>
					{
						await CreateNewDataObject(formViewModel, modalFormResult, linkCommandParameters,
							initialFieldValues);
					};
				}
			}
			else if (modalFormResult is OpenCardScannerModalFormResult)
			{
				// Runs synchronously, and the method then returns null.
				StartCardScannerWithFileOpeningParams(formViewModel,
					(OpenCardScannerModalFormResult) modalFormResult);
			}

			return null;
		}

		/// <summary>
		/// With no form or no primary item, the LinkTarget gets a null type name and a null GGUID.
		/// The opening parameters held by the result are changed in place before being passed on.
		/// </summary>
		private void StartCardScannerWithFileOpeningParams(IFormViewModel sourceForm,
			OpenCardScannerModalFormResult cardScannerModalFormResult)
		{
			var sourceCoreDataObject = GetPrimaryCoreDataObject(sourceForm);

			var linkTarget = new LinkTarget(sourceCoreDataObject?.ObjectTypeName,
				sourceCoreDataObject?.GGUID);
			var cardScannerOpeningParameters = cardScannerModalFormResult.OpeningParameters;
			cardScannerOpeningParameters.LinkTarget = linkTarget;

			_cardScannerOpeningService.OpenCardScanner(cardScannerOpeningParameters);
		}

		/// <summary>
		/// Returns null without saving when the result has no initializers or no parent can be
		/// found. In both cases the caller's links and callbacks do not run.
		/// </summary>
		private async Task<ICoreDataObject> CreateNewDataObject(IFormViewModel formViewModel, ModalFormResult modalFormResult,
			ILinkCommandParameters linkCommandParameters, IDictionary<FieldName, object> initialFieldValues, CancellationTokenSource cancellationTokenSource = null)
		{
			var newResult = (NewDataObjectModalFormResult)modalFormResult;
			var dataObjectInitializers = newResult.DataObjectInitializers;

			if (dataObjectInitializers == null)
			{
				return null;
			}

			var createdDataObject = CreateCoreDataObject(newResult.ObjectType);
			// An explicit parent on the result takes precedence over the form's primary record.
			var parentCoreDataObject = newResult.ParentDataObject ?? GetPrimaryCoreDataObject(formViewModel);

			if (parentCoreDataObject == null)
			{
				return null;
			}

			// Caller-supplied values replace AdditionalFieldValues entirely; the two sets are not
			// merged.
			var fieldValues = initialFieldValues ?? newResult.AdditionalFieldValues;
			await dataObjectInitializers.InitializeDataObjectAsync(createdDataObject, fieldValues,
				parentDataObject: parentCoreDataObject);

			// Remove transient attributed links
			ICoreAttributedLinkDefinition linkDefinition;
			// Only the existence of an attributed definition matters here. When one resolves, the
			// initializers' link changes are reverted and CreateLink later adds the attributed
			// link to the parent. When none resolves, the initializers' links stay in place.
			if (TryGetAttributedLinkDefinition(parentCoreDataObject, createdDataObject, 
				linkCommandParameters, out linkDefinition))
			{
				createdDataObject.Links.RevertChangedLinks();
			}

			// The cast requires the wrapped object to be a SavingDataObject; any other type throws
			// InvalidCastException.
			if (newResult.File != null)
			{
				((SavingDataObject)createdDataObject.WrappedDataObject).StreamProvider = new GenericFileStreamProvider(newResult.File);
			}

			// With a create form, linking and any opening are deferred to the form's Dismissing
			// event. Otherwise the record is saved now and a Saved result is built so that the
			// same closing path runs. That branch passes no openAfterSaving, so the default false
			// means the record is not opened.
			if (newResult.ShowCreateForm)
			{
				NavigateToEditForm(formViewModel, createdDataObject,
					parentCoreDataObject, linkCommandParameters, newResult, newResult.OpenAfterSaving);
			}
			else
			{
				await _dataObjectRepository.UpdateAsync(createdDataObject, newResult.IsInteractive, cancellationTokenSource);
				var modalFormResultDataObject = new DataObjectModalFormResult(ModalFormResultType.Saved,
					createdDataObject, true);
				await OnEditFormClosed(formViewModel, modalFormResultDataObject, linkCommandParameters, newResult);
			}

			return createdDataObject;
		}

		/// <summary>
		/// Builds a raw DataObject named after the type, wraps it, and returns the editing wrapper
		/// that the initializers and UpdateAsync work on.
		/// </summary>
		private ICoreDataObject CreateCoreDataObject(ObjectType objectType)
		{
			var dataObject = new DataObject(objectType.Name);
			var newCoreDataObject = _coreDataObjectFactory.CreateCoreDataObject(
				dataObject, objectType);

			return _coreDataObjectFactory.CreateCoreDataObjectForEditing(newCoreDataObject);
		}

		private void NavigateToEditForm(IFormViewModel sourceForm, ICoreDataObject coreDataObject,
			ICoreDataObject parentCoreDataObject, ILinkCommandParameters linkCommandParameters,
			NewDataObjectModalFormResult newResult, bool openAfterSaving)
		{
			var intentProperty = new IntentProperty("smartdesign.base.OpenRecord", FormState.Editing);

			var createdContextItem = new DataObjectContextItem(_dataObjectRepository, _coreDataObjectFactory);

			createdContextItem.InitializeFromDataObject(coreDataObject);

			// The Dismissing handler receives the edit form's own result. A Saved result carrying
			// the record therefore leads to the link, while a result without a record skips the
			// link but still runs the callback.
			var navigationOptions = new NavigationOptions()
				.WithFormParameters(formParameters =>
				{
					formParameters.WithEventHandler(FormEvent.Dismissing, (editFormViewModel, modalFormResult) =>
						OnEditFormClosed(sourceForm, modalFormResult, linkCommandParameters, newResult, openAfterSaving));
				});

			// The new record is exported as the main item and the parent under the role
			// "TO_BE_LINKED".
			if (parentCoreDataObject != null)
			{
				var sourceContextItem = new DataObjectContextItem(_dataObjectRepository, _coreDataObjectFactory);

				sourceContextItem.InitializeFromDataObject(parentCoreDataObject);

				navigationOptions = navigationOptions.WithExportedContext(context =>
					context
						.ExportMain(createdContextItem)
						.ExportWithRole("TO_BE_LINKED", sourceContextItem));
			}
			else
			{
				navigationOptions = navigationOptions.WithExportedContext(context =>
					context.ExportMain(createdContextItem));

			}

			_navigationService.Navigate(sourceForm, intentProperty, navigationOptions);
		}

		/// <summary>
		/// The steps run in order: link first, then the caller's OnAfterEditFormClosed callback,
		/// then the optional opening. The callback and the opening check still run when the result
		/// carries no data object.
		/// </summary>
		private async Task OnEditFormClosed(IFormViewModel formViewModel, ModalFormResult modalFormResult,
			ILinkCommandParameters linkCommandParameters, NewDataObjectModalFormResult newModalFormResult = null, bool openAfterSaving = false)
		{
			var dataObjectModalFormResult = modalFormResult as DataObjectModalFormResult;

			if (dataObjectModalFormResult != null)
			{
				await CreateLink(formViewModel, dataObjectModalFormResult,
					linkCommandParameters, true, newModalFormResult);
			}

			if (linkCommandParameters?.OnAfterEditFormClosed != null)
			{
				await linkCommandParameters.OnAfterEditFormClosed(modalFormResult);
			}

			await OpenAfterSaving(formViewModel, openAfterSaving, modalFormResult);
		}

		private async Task OpenAfterSaving(IFormViewModel formViewModel, bool openAfterSaving, ModalFormResult modalFormResult)
		{
			if (openAfterSaving)
			{
				var dataObjectModalFormResult = modalFormResult as DataObjectModalFormResult;

				if (dataObjectModalFormResult != null)
				{
					await OpenNewRecord(formViewModel, dataObjectModalFormResult);
				}				
			}
		}

		/// <summary>
		/// Exits without error when no source can be found, when the result is not a
		/// DataObjectModalFormResult, or when it holds no record.
		/// </summary>
		private async Task CreateLink(IFormViewModel formViewModel, ModalFormResult modalFormResult,
			ILinkCommandParameters linkCommandParameters, bool isNewDataObject, NewDataObjectModalFormResult newModalFormResult = null)
		{
            var dataObjectModalFormResult = modalFormResult as DataObjectModalFormResult;
            // The parent from a new-object result takes precedence over the form's primary record.
            var sourceCoreDataObject = newModalFormResult?.ParentDataObject ?? GetPrimaryCoreDataObject(formViewModel);

			if (sourceCoreDataObject == null || dataObjectModalFormResult == null)
			{
				return;
			}

			var targetCoreDataObject = dataObjectModalFormResult.DataObject;

			if (targetCoreDataObject == null)
			{
				return;
			}

			await CreateLink(sourceCoreDataObject, targetCoreDataObject,
				linkCommandParameters, isNewDataObject);
		}

		/// <summary>
		/// An attributed definition always wins. Without one, an existing record gets the source's
		/// general link definition, while a new record gets no link here. For example, an empty
		/// LinkAttribute with isNewDataObject true adds nothing.
		/// </summary>
		private async Task CreateLink(ICoreDataObject sourceCoreDataObject, ICoreDataObject targetCoreDataObject,
			ILinkCommandParameters linkCommandParameters, bool isNewDataObject)
		{
			ICoreAttributedLinkDefinition linkDefinition;
			if (TryGetAttributedLinkDefinition(sourceCoreDataObject, targetCoreDataObject,
				linkCommandParameters, out linkDefinition))
			{
				await CreateLink(sourceCoreDataObject, targetCoreDataObject, linkDefinition);
			}
			else if (!isNewDataObject)
			{
				await CreateLink(sourceCoreDataObject, targetCoreDataObject, sourceCoreDataObject.Links.GeneralLinkDefinition);
			}
		}

		/// <summary>
		/// Returns false when LinkAttribute is null or empty. When source and target share a type
		/// and TargetRole is "LEFT" or "RIGHT" in any case, a directed lookup is used; for example,
		/// linking one contact to another with TargetRole "left" resolves the left direction. Every
		/// other case, including same-type records with another role, resolves by attribute
		/// together with SourceRole and TargetRole.
		/// </summary>
		private bool TryGetAttributedLinkDefinition(ICoreDataObject sourceCoreDataObject, ICoreDataObject targetCoreDataObject,
			ILinkCommandParameters linkCommandParameters, out ICoreAttributedLinkDefinition linkDefinition)
		{
			linkDefinition = null;

			if (string.IsNullOrEmpty(linkCommandParameters?.LinkAttribute))
			{
				return false;
			}

			var targetObjectType = targetCoreDataObject.ObjectType;
			if (sourceCoreDataObject.ObjectType == targetObjectType)
			{
				if (string.Equals(linkCommandParameters.TargetRole, "LEFT", StringComparison.OrdinalIgnoreCase))
				{
					return TryGetDirectedLinkDefinition(sourceCoreDataObject, targetObjectType, linkCommandParameters,
						CoreLinkDefinitionResolveMethod.ResolveDirectedLinkDefinitionWithLeftDirection, out linkDefinition);
				}
				if (string.Equals(linkCommandParameters.TargetRole, "RIGHT", StringComparison.OrdinalIgnoreCase))
				{
					return TryGetDirectedLinkDefinition(sourceCoreDataObject, targetObjectType, linkCommandParameters,
						CoreLinkDefinitionResolveMethod.ResolveDirectedLinkDefinitionWithRightDirection, out linkDefinition);
				}
			}
			return sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType,
				linkCommandParameters.LinkAttribute, linkCommandParameters.SourceRole,
				linkCommandParameters.TargetRole, out linkDefinition);
		}

		/// <summary>
		/// The direction stands in for the roles, which are not passed to this lookup.
		/// </summary>
		private bool TryGetDirectedLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType,
			ILinkCommandParameters linkCommandParameters, CoreLinkDefinitionResolveMethod linkDefinitionResolveMethod,
			out ICoreAttributedLinkDefinition linkDefinition)
		{
			return sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType,
				linkCommandParameters.LinkAttribute, linkDefinitionResolveMethod: linkDefinitionResolveMethod,
				linkDefinition: out linkDefinition);
		}

		/// <summary>
		/// The source itself is not changed: the link is added to a fresh editing copy, and that
		/// copy is saved.
		/// </summary>
		private async Task CreateLink(ICoreDataObject sourceCoreDataObject, ICoreDataObject targetCoreDataObject,
			ICoreLinkDefinition linkDefinition)
		{
			var updateCoreDataObject = _coreDataObjectFactory.CreateCoreDataObjectForEditing(sourceCoreDataObject);

			updateCoreDataObject.Links.AddLink(targetCoreDataObject.ObjectType,
				targetCoreDataObject.GGUID, linkDefinition);

			// A failed save is logged and swallowed, so callers carry on as if it succeeded; for
			// example, OnAfterEditFormClosed still runs.
			try
			{
				await _dataObjectRepository.UpdateAsync(updateCoreDataObject);
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to save updated record with links.", ex);
			}
		}

		/// <summary>
		/// Runs synchronously and returns a completed task. It navigates to a list-style intent in
		/// which the single record is both the list and the current item. A result without a record
		/// does nothing.
		/// </summary>
		private Task OpenNewRecord(IFormViewModel formViewModel, DataObjectModalFormResult result)
		{
			if (result.DataObject == null)
			{
				return Task.FromResult(true);
			}

			var newContextItem = new DataObjectWithCustomMassDataContextItem(new[] { result.DataObject }, result.DataObject);
			var intentProperty = new IntentProperty(
				"smartdesign.base.OpenRecordWithList",
				FormState.New,
				IntentType.Selection);

			var navigationOptions = new NavigationOptions().WithExportedContext(context =>
				context.ExportMain(newContextItem));

			_navigationService.Navigate(formViewModel, intentProperty, navigationOptions);

			return Task.FromResult(true);
		}

		/// <summary>
		/// Returns null when the form is null, when its context is null, or when the context has no
		/// primary item.
		/// </summary>
		private ICoreDataObject GetPrimaryCoreDataObject(IFormViewModel formViewModel)
		{
			IContextItemWithDataObject primaryItem;

			return formViewModel?.Context != null && formViewModel.Context.TryGetPrimary(out primaryItem) ? primaryItem.DataObject : null;
		}
	}
}
