/*
 * Shows one of up to three postal addresses stored on the primary data object of the applied
 * context as a caption plus multi-line text, and can open that address on a map. ApplyContext
 * stores the data object and runs SetupFields, which picks the address number to show, looks up
 * that number's street, zip, town, state and country fields and subscribes to their changes. When
 * the definition sets no number, the standard address field is watched as well, and a change to it
 * re-selects the number and re-subscribes. Field changes raise property notifications and
 * recompute Visibility, and OnUnload detaches the handlers again.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;

using VelreRa.Extensions;
using VelreRa.Util;
using LorleRix.DomainEntity;

using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
	public class AddressBlockViewModel
		: WidgetViewModel<IAddressBlockDefinition>
	{
		#region fields

		private readonly IAppSpecificStrings _appSpecificStrings;
		private readonly IMapService _mapService;

		private ICoreDataObject _dataObject;
		/// <summary>
		/// Number appended to the field names (STREET1, ZIP1, ...); 0 means no address was chosen,
		/// which keeps the widget hidden.
		/// </summary>
		private int _fieldIndex;
		private ICoreField _standardAddressField;

		private ICoreField _streetField;
		private ICoreField _zipCodeField;
		private ICoreField _cityField;
		private ICoreField _stateField;
		private ICoreField _countryField;

		#endregion

		#region properties

		internal string Street
		{
			get { return _streetField?.DisplayValue; }
		}

		internal string ZipCode
		{
			get { return _zipCodeField?.DisplayValue; }
		}

		internal string City
		{
			get { return _cityField?.DisplayValue; }
		}

		internal string State
		{
			get { return _stateField?.DisplayValue; }
		}

		internal string Country
		{
			get { return _countryField?.DisplayValue; }
		}

		public string Caption
		{
			get;
			private set;
		}

		public string FormattedAddress
		{
			get
			{
				return CreateFormattedAddress();
			}
		}

		/// <summary>
		/// A new command wrapping OpenMap is created on every read of this property.
		/// </summary>
		public ICommand OpenMapCommand
		{
			get
			{
				return new SimpleCommand(OpenMap);
			}
		}

		#endregion

		#region constructor

		public AddressBlockViewModel(IAppSpecificStrings appSpecificStrings, IMapService mapService)
		{
			_appSpecificStrings = appSpecificStrings;
			_mapService = mapService;
		}

		#endregion

		#region methods

		public override void Initialize()
		{
			base.Initialize();

			// Starts hidden; CalculateVisibility shows the widget once a data object with a filled
			// address has been applied.
			Visibility = false;
		}

		public override async Task ApplyContext(IContext context)
		{
			Caption = Definition.Caption;
			if (context.TryGetPrimary(out DataObjectContextItem dataObjectCtx))
			{
				_dataObject = dataObjectCtx.DataObject;
				SetupFields();
			}
			await base.ApplyContext(context);
		}

		public override void OnUnload()
		{
			if (_standardAddressField != null)
			{
				_standardAddressField.ValueChanged -= StandardAddressFieldChanged;
			}
			UnregisterAddressFieldChanges();

			base.OnUnload();
		}

		private void SetupFields()
		{
			// The standard address field is watched only when the definition fixes no number,
			// because its value then chooses the address.
			if (!Definition.FieldIndex.HasValue && _dataObject != null)
			{
				_standardAddressField = _dataObject[FieldNames.Address.StandardAddressIndex];
				_standardAddressField.ValueChanged += StandardAddressFieldChanged;
			}
			SetupAddressFields();

			CalculateVisibility();
		}

		private void SetupAddressFields()
		{
			// Handlers on the previously selected fields are removed before new ones are looked
			// up, so a re-selection does not leave old fields notifying this view model.
			UnregisterAddressFieldChanges();
			UpdateDisplayedAddressField();

			if (_dataObject == null || _fieldIndex == 0) return;

			_streetField = _dataObject[$"STREET{_fieldIndex}"];
			_zipCodeField = _dataObject[$"ZIP{_fieldIndex}"];
			_cityField = _dataObject[$"TOWN{_fieldIndex}"];
			_stateField = _dataObject[$"GWSTATE{_fieldIndex}"];
			_countryField = _dataObject[$"COUNTRY{_fieldIndex}"];

			_streetField.ValueChanged += AddressFieldChanged;
			_zipCodeField.ValueChanged += AddressFieldChanged;
			_cityField.ValueChanged += AddressFieldChanged;
			_stateField.ValueChanged += AddressFieldChanged;
			_countryField.ValueChanged += AddressFieldChanged;
		}

		/// <summary>
		/// Chooses _fieldIndex in this order: the definition's number, then the standard address
		/// field's value plus one (value 0 selects address 1, value 2 selects address 3), then the
		/// first filled address. The caption falls back to the per-number default text when the
		/// definition has none.
		/// </summary>
		private void UpdateDisplayedAddressField()
		{
			_fieldIndex = 0;
			if (Definition.FieldIndex.HasValue)
			{
				_fieldIndex = Definition.FieldIndex.Value;
			}
			if (_standardAddressField?.GetValue<int?>() is int brickNumber)
			{
				_fieldIndex = brickNumber + 1;
			}
			if (_fieldIndex == 0)
			{
				_fieldIndex = FindFirstFilledAddress();
			}

			Caption = Definition.Caption;
			if (Caption.IsNullOrEmpty())
			{
				Caption = GetDefaultCaption();
			}
		}

		/// <summary>
		/// Checks the addresses in the order 1, 3, 2 and returns the first one with any non-empty
		/// part, or 0 when all of them are empty.
		/// </summary>
		private int FindFirstFilledAddress()
		{
			bool ContainsFieldValue(FieldName fieldName)
			{
				return !_dataObject[fieldName].GetValue<string>().IsNullOrEmpty();
			}

			foreach (var indexCandidate in new[] { 1, 3, 2 })
			{
				if (ContainsFieldValue($"STREET{indexCandidate}")
					|| ContainsFieldValue($"ZIP{indexCandidate}")
					|| ContainsFieldValue($"TOWN{indexCandidate}")
					|| ContainsFieldValue($"GWSTATE{indexCandidate}")
					|| ContainsFieldValue($"COUNTRY{indexCandidate}"))
				{
					return indexCandidate;
				}
			}
			return 0;
		}

		private void UnregisterAddressFieldChanges()
		{
			if (_streetField != null) _streetField.ValueChanged -= AddressFieldChanged;
			if (_zipCodeField != null) _zipCodeField.ValueChanged -= AddressFieldChanged;
			if (_cityField != null) _cityField.ValueChanged -= AddressFieldChanged;
			if (_stateField != null) _stateField.ValueChanged -= AddressFieldChanged;
			if (_countryField != null) _countryField.ValueChanged -= AddressFieldChanged;
		}

		/// <summary>
		/// A new standard address value can switch to another address number, so fields, caption
		/// and text are all rebuilt.
		/// </summary>
		private void StandardAddressFieldChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			SetupAddressFields();
			OnPropertyChanged("Caption");
			OnPropertyChanged("FormattedAddress");
			CalculateVisibility();
		}

		private void AddressFieldChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			OnPropertyChanged("FormattedAddress");
			CalculateVisibility();
		}

		private TranslationProperty GetDefaultCaption()
		{
			switch (_fieldIndex)
			{
				case 1: return (TranslationProperty)_appSpecificStrings.Addres1Caption;
				case 2: return (TranslationProperty)_appSpecificStrings.Addres2Caption;
				case 3: return (TranslationProperty)_appSpecificStrings.Addres3Caption;
				default: return (TranslationProperty)string.Empty;
			}
		}

		private void CalculateVisibility()
		{
			// Hidden when the text is blank or when no address number was chosen.
			Visibility = !string.IsNullOrWhiteSpace(FormattedAddress) && _fieldIndex > 0;
		}

		/// <summary>
		/// Builds up to four lines: street, then zip and city joined by a space, then state, then
		/// country.
		/// </summary>
		private string CreateFormattedAddress()
		{
			return StringUtil.Join(Environment.NewLine,
				Street,
				StringUtil.Join(" ", ZipCode, City),
				State,
				Country
			);
		}

		protected void OpenMap()
		{
			// The map request is not awaited, so the command returns at once.
			_mapService.OpenMapAsync(Street, City, Country, ZipCode, State).Forget();
		}

		#endregion
	}
}
