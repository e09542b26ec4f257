/*
 * Drives a three-step preview dialog for scanned business card data, swapping the layout of one
 * custom form instead of opening new ones. The recognized fields are cloned into an editable copy,
 * which every step reads and changes. The overview shows the recognized values grouped by topic,
 * plus the text pieces that were not recognized. Picking one of those pieces opens the map step,
 * where it can be put into an empty field, deleted, or sent on to the merge step to combine it
 * with a field that already has a value. Each step change sets `_state` and asks the form to
 * reconfigure, and `Configure` then builds the layout for that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Map;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Merge;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Rendering.Renderer;
using static DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.Alignment;
using static DorvaLin.Core.DSL.Model.Widget.Definition.Internal.MessageBlockLevel;
using static DorvaLin.Core.DSL.ViewModel.Form.Custom.CustomFormConfiguratorExtensions;
using static DorvaLin.Core.Framework.Form.ModalFormResultType;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview
{
	public class BusinessCardPreviewFormContent : ICustomFormContent
	{
		/// <summary>
		/// Ids of the assignable fields. Their order sets the order of the empty and assigned lists
		/// in the map step, and each id is passed to `GetField`/`SetField` on the editable fields.
		/// </summary>
		private static readonly string[] FieldIds =
		{
			"title", "firstName", "lastName", "position", "department", "company",
			"street", "zipcode", "city", "state", "postbox", "country", "countryCode",
			"mobile", "phone", "email", "email1", "fax", "url", "url1"
		};
		/// <summary>
		/// Kept per instance, not static, because the constructor replaces the company caption with
		/// an app-specific string.
		/// </summary>
		private readonly IDictionary<string, string> _fieldCaptions = new Dictionary<string, string>
		{
			["title"] = Strings.BusinessCardFieldCaptionTitle,
			["firstName"] = Strings.BusinessCardFieldCaptionFirstName,
			["lastName"] = Strings.BusinessCardFieldCaptionLastName,
			["position"] = Strings.BusinessCardFieldCaptionPosition,
			["department"] = Strings.BusinessCardFieldCaptionDepartment,
			["company"] = Strings.BusinessCardFieldCaptionCompany,
			["street"] = Strings.BusinessCardFieldCaptionStreet,
			["zipcode"] = Strings.BusinessCardFieldCaptionZipCode,
			["city"] = Strings.BusinessCardFieldCaptionCity,
			["state"] = Strings.BusinessCardFieldCaptionState,
			["postbox"] = Strings.BusinessCardFieldCaptionPostbox,
			["country"] = Strings.BusinessCardFieldCaptionCountry,
			["countryCode"] = Strings.BusinessCardFieldCaptionCountryCode,
			["mobile"] = Strings.BusinessCardFieldCaptionPhoneMobile,
			["phone"] = Strings.BusinessCardFieldCaptionPhoneBusiness,
			["email"] = Strings.BusinessCardFieldCaptionEmailBusiness,
			["email1"] = Strings.BusinessCardFieldCaptionEmailPrivate,
			["fax"] = Strings.BusinessCardFieldCaptionFaxBusiness,
			["url"] = Strings.BusinessCardFieldCaptionUrl,
			["url1"] = Strings.BusinessCardFieldCaptionUrlPrivate,
		};
		/// <summary>
		/// Working copy that all map and merge edits change. It is handed back on Continue, so the
		/// caller's original fields stay unchanged on Cancel.
		/// </summary>
		private readonly EditableRecognizedBusinessCardFields _fields;
		private readonly ICrossPlatformFile _frontImageFile;
		private readonly ICrossPlatformFile _backImageFile;
		private readonly bool _scanBackImageAvailable;
		private readonly bool _imageArchivingAvailable;

		/// <summary>
		/// Null until `OnFormCreated` runs. Until then, the state changes and results that go
		/// through it are silently skipped.
		/// </summary>
		private ICustomForm _customForm;
		private PreviewFormState _state = PreviewFormState.Overview;
		private BusinessCardOverviewSummaryViewModel _overviewSummaryViewModel;
		/// <summary>
		/// The unrecognized note being assigned. It stays set while moving from the map step to the
		/// merge step and back, so Back in the merge step can reopen the same note.
		/// </summary>
		private BusinessCardOverviewUnrecognizedFieldListItemViewModel _itemToMap;
		/// <summary>
		/// Assigned field chosen as the merge target. Only read while in the merge state.
		/// </summary>
		private BusinessCardMapAssignedFieldItemViewModel _itemToMerge;

		public BusinessCardPreviewFormContent(IAppSpecificStrings appSpecificStrings, RecognizedBusinessCardFields fields, ICrossPlatformFile frontImageFile, ICrossPlatformFile backImageFile, bool scanBackImageAvailable, bool imageArchivingAvailable)
		{
			// Cloned so that edits made in the dialog do not touch the `fields` instance that was
			// passed in.
			_fields = fields.CloneEditable();
			_frontImageFile = frontImageFile;
			_backImageFile = backImageFile;
			_scanBackImageAvailable = scanBackImageAvailable;
			_imageArchivingAvailable = imageArchivingAvailable;
			_fieldCaptions["company"] = appSpecificStrings.AddressCompany;
			_imageArchivingAvailable = imageArchivingAvailable;
		}

		/// <summary>
		/// Called by the form framework to build the layout for the current step. Each `Show*`
		/// method changes `_state` and then requests a reconfigure, so this switch picks the new
		/// layout.
		/// </summary>
		public void Configure(ICustomFormConfigurator configurator)
		{
			switch (_state)
			{
				case PreviewFormState.Overview:
					ConfigureOverview(configurator);
					break;
				case PreviewFormState.Map:
					ConfigureMap(configurator);
					break;
				case PreviewFormState.Merge:
					ConfigureMerge(configurator);
					break;
			}
		}

		private void ShowOverview()
		{
			_state = PreviewFormState.Overview;
			// `Forget` starts the reconfigure without awaiting it, so this command handler returns
			// at once.
			_customForm?.ReconfigureAsync().Forget();
		}

		private void ConfigureOverview(ICustomFormConfigurator configurator)
		{
			// The summary view model is rebuilt on every overview pass. The archive checkbox value
			// is taken from the previous instance so that a trip through the map or merge step
			// does not reset it. On the first pass it defaults to false.
			var previousSaveImageAsArchiveDocument = _overviewSummaryViewModel?.SaveImageAsArchiveDocument ?? false;
			_overviewSummaryViewModel = CreateSummaryViewModel(previousSaveImageAsArchiveDocument);

			configurator.WithTitle(Strings.BusinessCardScannerOverviewFormTitle).WithStyle(FormStyle.Default)
						.WithToolbarButton(LEFT, new SimpleCommand(Cancel), Strings.DialogClose, false)
						.WithToolbarButton(RIGHT, new SimpleCommand(Continue), Strings.BusinessCardScannerOverviewFormAcceptButton, true)
						.WithRootWidget(() =>
						{
							// Stacks the summary (images and archive option), the contact group,
							// address and job groups laid out together in a Z layout, and the
							// unrecognized notes. Each group method adds nothing when it has no
							// data.
							configurator.AddVerticalLayoutWidget(() =>
										{
											configurator.AddRenderableWidget(() => new BusinessCardOverviewSummaryRenderer(), _overviewSummaryViewModel);
										},
										() =>
										{
											ConfigureContactInformationGroup(configurator);
										},
										() =>
										{
											configurator.AddZLayoutWidget(() =>
															{
																ConfigureAddressInformationGroup(configurator);
															},
															() =>
															{
																ConfigureJobInformationGroup(configurator);
															});
										},
										() =>
										{
											ConfigureUnrecognizedFieldsGroup(configurator);
										});
						});
		}

		/// <summary>
		/// The group caption is the joined name. The group still shows without a name when a
		/// company or any phone, fax, email or URL value exists, and then it has an empty caption.
		/// </summary>
		private void ConfigureContactInformationGroup(ICustomFormConfigurator configurator)
		{
			var fullname = CreateFullname();
			if (!HasValue(fullname) && !HasContactInformation())
				return;

			configurator.AddGroupWidget(fullname, () =>
			{
				if (HasValue(_fields.Company))
				{
					configurator.AddControlContainerWidget(() =>
					{
						configurator.AddTextBlockControl(_fields.Company, false);
					});
				}

				configurator.AddRenderableInlineListWidget(new BusinessCardOverviewRecognizedFieldListRenderer(), GetContactInformationItems(), null, false);
			});
		}

		/// <summary>
		/// Blank parts are dropped before joining. For example, a null title with first name "A"
		/// and last name "B" gives "A B", not " A B".
		/// </summary>
		private string CreateFullname()
		{
			return Join(" ", _fields.Title, _fields.FirstName, _fields.LastName);
		}

		/// <summary>
		/// A lazy iterator: the fields are read when the list widget enumerates it, not when this
		/// method is called. Phone and mobile share one icon, and so do the two email and the two
		/// URL fields.
		/// </summary>
		private IEnumerable<BusinessCardOverviewRecognizedFieldItemViewModel> GetContactInformationItems()
		{
			if (HasValue(_fields.Phone))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_phone", _fields.Phone);
			if (HasValue(_fields.Mobile))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_phone", _fields.Mobile);
			if (HasValue(_fields.Fax))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_fax", _fields.Fax);
			if (HasValue(_fields.Email))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_email", _fields.Email);
			if (HasValue(_fields.Email1))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_email", _fields.Email1);
			if (HasValue(_fields.Url))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_www", _fields.Url);
			if (HasValue(_fields.Url1))
				yield return new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_www", _fields.Url1);
		}

		private bool HasContactInformation()
		{
			return HasValue(_fields.Company) ||
					HasValue(_fields.Phone) || HasValue(_fields.Mobile) || HasValue(_fields.Fax) ||
					HasValue(_fields.Email) || HasValue(_fields.Email1) ||
					HasValue(_fields.Url) || HasValue(_fields.Url1);
		}

		private void ConfigureAddressInformationGroup(ICustomFormConfigurator configurator)
		{
			var address = CreateAddressInformation();
			if (!HasValue(address))
				return;

			configurator.AddGroupWidget(Strings.BusinessCardScannerCompanyAddressBlockCaption, () =>
			{
				configurator.AddRenderableInlineListWidget(new BusinessCardOverviewRecognizedFieldListRenderer(), new[]
				{
					new BusinessCardOverviewRecognizedFieldItemViewModel("businesscard_icon_map", address)
				}, null, false);
			});
		}

		/// <summary>
		/// Zip code and city share one line. With a null zip and city "X", the concatenation " X"
		/// is trimmed to "X". If both are null, " " trims to empty, and `Join` then drops that
		/// line.
		/// </summary>
		private string CreateAddressInformation()
		{
			return Join("\n", _fields.Street, _fields.Postbox, (_fields.ZipCode + " " + _fields.City).Trim(' '), _fields.State, _fields.Country);
		}

		private void ConfigureJobInformationGroup(ICustomFormConfigurator configurator)
		{
			if (!HasValue(_fields.Position) && !HasValue(_fields.Department))
				return;

			configurator.AddGroupWidget(Strings.BusinessCardScannerContactInformationBlockCaption, () =>
			{
				configurator.AddControlContainerWidget(() =>
				{
					ConfigureJobInformation(configurator);
				});
			});
		}

		/// <summary>
		/// Each value is shown only when set. The caller only gets here when at least one of the
		/// two is set, so the container is never empty.
		/// </summary>
		private void ConfigureJobInformation(ICustomFormConfigurator configurator)
		{
			if (HasValue(_fields.Position))
			{
				configurator.AddCaptionedTextBlockControl(Strings.BusinessCardFieldCaptionPosition, _fields.Position, true);
			}

			if (HasValue(_fields.Department))
			{
				configurator.AddCaptionedTextBlockControl(Strings.BusinessCardFieldCaptionDepartment, _fields.Department, true);
			}
		}

		/// <summary>
		/// Notes are the pieces of text the recognizer could not assign. Selecting one in this list
		/// leads to the map step.
		/// </summary>
		private void ConfigureUnrecognizedFieldsGroup(ICustomFormConfigurator configurator)
		{
			if (!_fields.Notes.Any())
				return;

			configurator.AddGroupWidget(Strings.BusinessCardScannerUnrecognizedFieldsListCaption, () =>
			{
				configurator.AddRenderableInlineListWidget(new BusinessCardOverviewUnrecognizedFieldListRenderer(), _fields.Notes.Select(note => new BusinessCardOverviewUnrecognizedFieldListItemViewModel(note)),
														OnUnrecognizedItemSelected, true);
			});
		}

		/// <summary>
		/// Null, empty and whitespace-only parts are all dropped. If every part is blank, the
		/// result is an empty string, which `HasValue` then treats as no value.
		/// </summary>
		private string Join(string separator, params string[] parts)
		{
			return string.Join(separator, parts.Where(HasValue));
		}

		private bool HasValue(string value)
		{
			return !string.IsNullOrWhiteSpace(value);
		}

		public void OnFormCreated(ICustomForm customForm)
		{
			_customForm = customForm;
		}

		public void OnFormUnloading()
		{
		}

		/// <summary>
		/// Loads the front image, and the back image only when a back file exists. This runs again
		/// on every overview pass.
		/// </summary>
		private BusinessCardOverviewSummaryViewModel CreateSummaryViewModel(bool previousSaveImageAsArchiveDocument)
		{
			var frontImage = CrossImage.FromFile(_frontImageFile);
			var backImage = _backImageFile == null ? null : CrossImage.FromFile(_backImageFile);

			return new BusinessCardOverviewSummaryViewModel
			{
				FrontImage = frontImage,
				BackImage = backImage,
				ScanBackImageAvailable = _scanBackImageAvailable,
				ImageArchivingAvailable = _imageArchivingAvailable,
				SaveImageAsArchiveDocument = previousSaveImageAsArchiveDocument,
				ScanBackSideCommand = new SimpleCommand(ScanBackSide)
			};
		}

		private void ScanBackSide()
		{
			// Ends the dialog without fields, so the caller can scan the back side and then
			// presumably show the preview again.
			SetResult(new BusinessCardPreviewResult(BusinessCardPreviewResultAction.ScanBackSide, null, false));
		}

		private void OnUnrecognizedItemSelected(BusinessCardOverviewUnrecognizedFieldListItemViewModel selectedItem)
		{
			ShowMap(selectedItem);
		}

		private void Cancel()
		{
			SetResult(new BusinessCardPreviewResult(BusinessCardPreviewResultAction.Cancel, null, false));
		}

		/// <summary>
		/// Returns the edited fields together with the archive choice. The choice falls back to
		/// false if the overview was never built.
		/// </summary>
		private void Continue()
		{
			var saveImageAsArchiveDocument = _overviewSummaryViewModel?.SaveImageAsArchiveDocument ?? false;
			SetResult(new BusinessCardPreviewResult(BusinessCardPreviewResultAction.Continue, _fields, saveImageAsArchiveDocument));
		}

		private void ShowMap(BusinessCardOverviewUnrecognizedFieldListItemViewModel itemToMap)
		{
			_itemToMap = itemToMap;
			_state = PreviewFormState.Map;
			_customForm?.ReconfigureAsync().Forget();
		}

		/// <summary>
		/// The note text becomes the title. The list of empty fields assigns the note directly. The
		/// list of assigned fields leads to merging the note into an existing value, and the delete
		/// icon throws the note away.
		/// </summary>
		private void ConfigureMap(ICustomFormConfigurator configurator)
		{
			configurator.WithTitle(_itemToMap.Content).WithStyle(FormStyle.Default)
						.WithToolbarButton(LEFT, new SimpleCommand(ShowOverview), Strings.BusinessCardScannerFormBackButton, false)
						.WithToolbarIconButton(RIGHT, new SimpleCommand(RemoveItemToMap), "command_delete")
						.WithRootWidget(() =>
						{
							configurator.AddVerticalLayoutWidget(() =>
										{
											configurator.AddWidget(new MessageBlockDefinition
											{
												Level = new ScriptableProperty<MessageBlockLevel>(Info),
												Message = new ScriptableProperty<string>(Strings.BusinessCardScannerMapMessage)
											});
										},
										() =>
										{
											configurator.AddGroupWidget(Strings.BusinessCardScannerEmptyFieldsListCaption, () =>
											{
												configurator.AddRenderableInlineListWidget(new BusinessCardMapEmptyFieldListRenderer(), GetUnmappedFields(), OnUnmappedFieldSelected, true);
											});
										},
										() =>
										{
											configurator.AddGroupWidget(Strings.BusinessCardScannerAssignedFieldsListCaption, () =>
											{
												configurator.AddRenderableInlineListWidget(new BusinessCardMapAssignedFieldListRenderer(), GetMappedFields(), OnMappedFieldSelected, true);
											});
										});
						});
		}

		/// <summary>
		/// Lists fields whose current value is blank. `GetMappedFields` below uses the opposite
		/// test, so each field id appears in exactly one of the two lists.
		/// </summary>
		private IEnumerable<BusinessCardMapEmptyFieldItemViewModel> GetUnmappedFields()
		{
			return FieldIds.Where(id => !HasValue(_fields.GetField(id))).Select(id => new BusinessCardMapEmptyFieldItemViewModel(id, GetFieldCaption(id)));
		}

		private IEnumerable<BusinessCardMapAssignedFieldItemViewModel> GetMappedFields()
		{
			return FieldIds.Where(id => HasValue(_fields.GetField(id))).Select(id => new BusinessCardMapAssignedFieldItemViewModel(id, GetFieldCaption(id), _fields.GetField(id)));
		}

		private void RemoveItemToMap()
		{
			// Looks up the note by its text, so when notes repeat, the first equal one is removed.
			// The list is rebuilt from `Notes` at each call.
			_fields.RemoveNote(_fields.Notes.ToList().IndexOf(_itemToMap.Content));
			ShowOverview();
		}

		private void OnUnmappedFieldSelected(BusinessCardMapEmptyFieldItemViewModel item)
		{
			// Any blank value in the chosen field is overwritten with the note text. Then the note
			// is removed, because it now lives in a field.
			_fields.SetField(item.FieldId, _itemToMap.Content);
			_fields.RemoveNote(_fields.Notes.ToList().IndexOf(_itemToMap.Content));
			ShowOverview();
		}

		private void OnMappedFieldSelected(BusinessCardMapAssignedFieldItemViewModel mappedField)
		{
			ShowMerge(mappedField);
		}

		/// <summary>
		/// Returns an empty caption for an id that has no entry, rather than throwing.
		/// </summary>
		private string GetFieldCaption(string fieldId)
		{
			return _fieldCaptions.TryGetValue(fieldId, out var value) ? value : string.Empty;
		}

		private void ShowMerge(BusinessCardMapAssignedFieldItemViewModel itemToMerge)
		{
			_itemToMerge = itemToMerge;
			_state = PreviewFormState.Merge;
			_customForm?.ReconfigureAsync().Forget();
		}

		private void ConfigureMerge(ICustomFormConfigurator configurator)
		{
			// The Back button returns to the map step for the same note, which `_itemToMap` still
			// holds. Leaving the merge step this way changes no fields.
			configurator.WithTitle(string.Format(Strings.BusinessCardScannerMergeFormTitle, _itemToMerge.FieldName)).WithStyle(FormStyle.Default)
						.WithToolbarButton(LEFT, new SimpleCommand(() =>
						{
							ShowMap(_itemToMap);
						}), Strings.BusinessCardScannerFormBackButton, false)
						.WithRootWidget(() =>
						{
							configurator.AddVerticalLayoutWidget(() =>
										{
											configurator.AddWidget(new MessageBlockDefinition
											{
												Level = new ScriptableProperty<MessageBlockLevel>(Info),
												Message = new ScriptableProperty<string>(Strings.BusinessCardScannerMergeMessage)
											});
										},
										() =>
										{
											configurator.AddGroupWidget(Strings.BusinessCardScannerValuePositionSelectionCaption, () =>
											{
												configurator.AddRenderableInlineListWidget(new BusinessCardMergePositionListRenderer(), GetMergeOptionFields(), OnMergeOptionFieldSelected, true);
											});
										});
						});
		}

		/// <summary>
		/// Offers three arrangements of the values: note first then the existing value, existing
		/// value first then the note, or the note alone with an empty second slot. The bool marks
		/// which option holds the note.
		/// </summary>
		private IEnumerable<BusinessCardMergePositionListItemViewModel> GetMergeOptionFields()
		{
			yield return new BusinessCardMergePositionListItemViewModel(new BusinessCardMergeOption(_itemToMap.Content, true),
																		new BusinessCardMergeOption(_itemToMerge.FieldValue, false));
			yield return new BusinessCardMergePositionListItemViewModel(new BusinessCardMergeOption(_itemToMerge.FieldValue, false),
																		new BusinessCardMergeOption(_itemToMap.Content, true));
			yield return new BusinessCardMergePositionListItemViewModel(new BusinessCardMergeOption(_itemToMap.Content, true),
																		new BusinessCardMergeOption(string.Empty, false));
		}

		private void OnMergeOptionFieldSelected(BusinessCardMergePositionListItemViewModel selectedOption)
		{
			// The field takes the combined value of the chosen option. The note is then removed by
			// its text, as in the map step.
			_fields.SetField(_itemToMerge.FieldId, selectedOption.StringValue);
			_fields.RemoveNote(_fields.Notes.ToList().IndexOf(_itemToMap.Content));
			// When the chosen option has only one side with a value (the note-only option), the
			// field's old value would otherwise be lost. So it is added back as a new note that
			// can be assigned later.
			if (HasSingleValue(selectedOption))
			{
				_fields.AddNotes(new[] { _itemToMerge.FieldValue });
			}
			ShowOverview();
		}

		/// <summary>
		/// True when exactly one of the two sides reports a value.
		/// </summary>
		private bool HasSingleValue(BusinessCardMergePositionListItemViewModel selectedOption)
		{
			return selectedOption.LeftValue.HasValue != selectedOption.RightValue.HasValue;
		}

		private void SetResult(BusinessCardPreviewResult result)
		{
			// Every outcome, including Cancel, dismisses with a positive result type. The caller
			// tells them apart by the action in the result object.
			_customForm?.DismissAsync(ModalFormResult.CreateWithResultObject(result, Positive));
		}

		private enum PreviewFormState
		{
			Overview,
			Map,
			Merge
		}
	}
}
