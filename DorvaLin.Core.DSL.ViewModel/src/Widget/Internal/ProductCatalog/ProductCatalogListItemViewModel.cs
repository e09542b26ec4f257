/*
 * Represents one product row of a catalog list. It reads name, number, description, unit and price
 * from a product data object, loads its image, and holds an editable quantity whose changes enable
 * the add button and ask the owner, through a callback, to recalculate the discount. The owner
 * links the row to no, one or several existing opportunity positions through
 * SetOpportunityPositionAssociation. With one linked position, the row shows that position's
 * quantity as a hint, may take its price, and watches its quantity field to enable or disable the
 * add button. Discount results come back through SetDiscountedPrice.
 */
using System;
using System.Globalization;

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
	public class ProductCatalogListItemViewModel : BaseViewModel
	{
		#region Constructors

		/// <summary>
		/// Quantity is subscribed only after it is created with its starting value of 1, so
		/// OnQuantityChanged is not called for that value here.
		/// </summary>
		public ProductCatalogListItemViewModel(
			IImageProviders imageProviders,
			IDeviceInfoProvider deviceInfoProvider,
			IValueFormatterService valueFormatterService,
			IMainThreadDispatcher mainThreadDispatcher,
			ICoreDataObject productCoreDataObject,
			int quantityScale,
			Action<ProductCatalogListItemViewModel> recalculateDiscountAction,
			Action<ProductCatalogListItemViewModel> addPositionAction,
			IProgressTracker progressTracker = null)
		{
			_deviceInfoProvider = deviceInfoProvider;
			_valueFormatterService = valueFormatterService;
			_mainThreadDispatcher = mainThreadDispatcher;
			_recalculateDiscountAction = recalculateDiscountAction;
			_addPositionAction = addPositionAction;

			ProductCoreDataObject = productCoreDataObject;
			ProductName = ProductCoreDataObject[FieldNames.Keyword].GetValue<string>();
			ProductNumber = ProductCoreDataObject[FieldNames.Product.Number].GetValue<string>();
			ProductDescription = ProductCoreDataObject[FieldNames.Product.Description].GetValue<string>();
			UnitLabel = ProductCoreDataObject[FieldNames.Product.QuantityUnit].DisplayValue;

			// No position is linked yet, so this reads the product's own price field.
			UpdateProductPrice();

			ProductImage = imageProviders.DataObjectImages.Get(
				ProductCoreDataObject.ObjectType,
				ProductGuid,
				Dimensions.ProductCatalogImageMaxSize,
				"product_placeholder",
				progressTracker: progressTracker);
			Quantity = new ValidatedQuantity(_deviceInfoProvider, quantityScale);
			Quantity.ValueChanged += OnQuantityChanged;
		}
		#endregion

		#region Properties

		public string ProductName { get; set; }

		public string ProductNumber { get; set; }

		public string ProductDescription { get; set; }

		public string UnitLabel { get; set; }

		public string ProductPrice
		{
			get
			{
				return _productPrice;
			}
			set
			{
				// The ordinal comparison keeps PropertyChanged from firing when the formatted
				// price string is unchanged.
				if (string.Equals(_productPrice, value, StringComparison.Ordinal))
				{
					return;
				}
				_productPrice = value;
				OnPropertyChanged(nameof(ProductPrice));
			}
		}

		public ICrossImage ProductImage { get; set; }

		public ICoreDataObject ProductCoreDataObject { get; }

		public GUID ProductGuid => ProductCoreDataObject?.GGUID;

		public ProductCatalogListItemAssociation Association { get; private set; }

		public IDependentCoreDataObject AssociatedPosition { get; private set; }

		public decimal ExistingPositionQuantity { get; private set; }

		/// <summary>
		/// Null whenever no single position is linked.
		/// </summary>
		private ICoreField AssociatedQuantityField => AssociatedPosition?[FieldNames.OpportunityPosition.Quantity];

		/// <summary>
		/// Association is stored before the switch. A value outside the three cases leaves the
		/// linked position, price and hint as they were.
		/// </summary>
		public void SetOpportunityPositionAssociation(ProductCatalogListItemAssociation association, IDependentCoreDataObject associatedPosition)
		{
			Association = association;
			switch (association)
			{
				case ProductCatalogListItemAssociation.NoPosition:
					ClearPositionAssociation();
					HintMessage = null;
					break;
				case ProductCatalogListItemAssociation.SinglePosition:
					SetSinglePositionAssociation(associatedPosition);
					break;
				case ProductCatalogListItemAssociation.MultiplePositions:
					ClearPositionAssociation();
					HintMessage = new ProductCatalogHintMessage(ProductCatalogHintMessageType.AlreadyContainedInMoreThanOnePosition, Strings.ProductCatalogProductAlreadyContainedInMoreThanOnePositionHintMessage);
					break;
			}
		}

		/// <summary>
		/// Unsubscribing must come first, while AssociatedPosition still points to the old
		/// position. Otherwise the old position's quantity field would keep calling into this row.
		/// </summary>
		private void SetSinglePositionAssociation(IDependentCoreDataObject associatedPosition)
		{
			UnregisterFromInputFieldChanges();
			AssociatedPosition = associatedPosition;
			DiscountCalculationSourcePosition = associatedPosition;
			UpdateProductPrice();
			UpdateAssociatedPositionQuantity();
			RegisterToInputFieldChanges();
		}

		/// <summary>
		/// ExistingPositionQuantity goes back to 0, but HintMessage is left for the caller to set.
		/// </summary>
		private void ClearPositionAssociation()
		{
			UnregisterFromInputFieldChanges();
			AssociatedPosition = null;
			DiscountCalculationSourcePosition = null;
			UpdateProductPrice();
			ExistingPositionQuantity = 0;
		}

		/// <summary>
		/// The display string and the numeric value come from the same field, so the shown price
		/// and the discount base always agree.
		/// </summary>
		private void UpdateProductPrice()
		{
			if (AssociatedPosition != null && ShouldUsePriceFromAssociatedPosition())
			{
				ProductPrice = AssociatedPosition[FieldNames.OpportunityPosition.ProductPrice].DisplayValue;
				ProductPriceValue = AssociatedPosition[FieldNames.OpportunityPosition.ProductPrice].GetValue<decimal?>();
			}
			else
			{
				ProductPrice = ProductCoreDataObject[FieldNames.Product.Price].DisplayValue;
				ProductPriceValue = ProductCoreDataObject[FieldNames.Product.Price].GetValue<decimal?>();
			}
		}

		/// <summary>
		/// True only when the linked position's currency differs from the product's, ignoring case.
		/// For example, "EUR" against "usd" uses the position's price, while "EUR" against "eur"
		/// keeps the product's price.
		/// </summary>
		private bool ShouldUsePriceFromAssociatedPosition()
		{
			return AssociatedPosition != null &&
				   !string.Equals(
					   AssociatedPosition[FieldNames.Currency].GetValue<string>(),
					   ProductCoreDataObject[FieldNames.Currency].GetValue<string>(),
					   StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A missing quantity counts as 0. Quantity "2.5" with unit "kg" gives the hint text "2.5
		/// kg"; with an empty unit, Trim drops the trailing space and leaves "2.5".
		/// </summary>
		public void UpdateAssociatedPositionQuantity()
		{
			if (AssociatedPosition == null)
			{
				return;
			}
			var quantityField = AssociatedPosition[FieldNames.OpportunityPosition.Quantity];
			ExistingPositionQuantity = quantityField.GetValue<decimal?>() ?? new decimal(0.00);
			var quantityUnit = AssociatedPosition[FieldNames.OpportunityPosition.QuantityUnit].GetValue<string>();
			var quantityString = (quantityField.DisplayValue + " " + quantityUnit).Trim();
			var message = string.Format(Strings.ProductCatalogProductAlreadyContainedInOnePositionHintMessage, quantityString);
			HintMessage = new ProductCatalogHintMessage(ProductCatalogHintMessageType.AlreadyContainedInOnePosition, message);
		}

		private void RegisterToInputFieldChanges()
		{
			var quantityField = AssociatedQuantityField;
			if (quantityField != null)
			{
				quantityField.InputStateChanged += OnQuantityFieldInputStateChanged;
			}
			// Evaluates the current input state right away instead of waiting for the field's
			// first event.
			UpdateInputField();
		}

		private void UnregisterFromInputFieldChanges()
		{
			var quantityField = AssociatedQuantityField;
			if (quantityField != null)
			{
				quantityField.InputStateChanged -= OnQuantityFieldInputStateChanged;
			}
			UpdateInputField();
		}

		private void OnQuantityFieldInputStateChanged(object sender, FieldInputStateChangedEventArgs eventArgs)
		{
			UpdateInputField();
		}

		/// <summary>
		/// Runs on the main thread. The add button is enabled when no single position is linked or
		/// its quantity field is Editable, which overwrites the quantity-based value set in
		/// OnQuantityChanged.
		/// </summary>
		private void UpdateInputField()
		{
			_mainThreadDispatcher.Invoke(() =>
			{
				var quantityField = AssociatedQuantityField;
				AddButtonEnabled = quantityField == null || quantityField.InputState == FieldInputState.Editable;
			});
		}

		public IDependentCoreDataObject DiscountCalculationSourcePosition { get; set; }

		internal decimal? ProductPriceValue { get; private set; }

		public string DiscountedProductPrice
		{
			get
			{
				return _discountedProductPrice;
			}
			set
			{
				_discountedProductPrice = value;
				OnPropertyChanged(nameof(DiscountedProductPrice));
			}
		}

		public string DiscountPercent
		{
			get
			{
				return _discountPercent;
			}
			set
			{
				_discountPercent = value;
				OnPropertyChanged(nameof(DiscountPercent));
			}
		}

		/// <summary>
		/// Results for an outdated quantity are dropped. If the quantity went from 2 to 3 while a
		/// calculation for 2 was pending, this returns early and RequiresDiscountCalculation stays
		/// true. The discount is cleared when a price is missing, when both prices are equal, or
		/// when the base price is 0 or less, which also avoids dividing by zero.
		/// </summary>
		public void SetDiscountedPrice(decimal? discountedPrice, decimal quantityForDiscount)
		{
			if (Quantity.Value != quantityForDiscount)
			{
				return;
			}
			RequiresDiscountCalculation = false;
			if (!ProductPriceValue.HasValue || !discountedPrice.HasValue ||
			    ProductPriceValue.Value == discountedPrice.Value || ProductPriceValue.Value <= 0.0M)
			{
				SetDiscountFields(null, null);
				return;
			}
			string formattedPrice;
			// Makes the same source choice as UpdateProductPrice, so the discounted price is
			// formatted with the definition of the field the base price came from.
			if (ShouldUsePriceFromAssociatedPosition())
			{
				formattedPrice = _valueFormatterService.Format(discountedPrice, AssociatedPosition[FieldNames.OpportunityPosition.AdjustedPrice].Definition, AssociatedPosition);
			}
			else
			{
				formattedPrice = _valueFormatterService.Format(discountedPrice, ProductCoreDataObject[FieldNames.Product.Price].Definition);
			}
			// For a base of 200 and a discounted price of 150, this gives 1 - 0.75 = 0.25. The "P"
			// format multiplies by 100, giving about 25 %, with the exact layout set by the device
			// culture.
			var discountPercent = 1M - discountedPrice.Value / ProductPriceValue.Value;
			var discountPercentString = "(" + discountPercent.ToString("P", _deviceInfoProvider.FormatCulture) + ")";
			SetDiscountFields(formattedPrice, discountPercentString);
		}

		private void SetDiscountFields(string dicountedPrice, string discountPercent)
		{
			_mainThreadDispatcher.Invoke(() =>
			{
				DiscountPercent = discountPercent;
				DiscountedProductPrice = dicountedPrice;
			});
		}

		/// <summary>
		/// Stays true until a discount result for the current quantity has been applied.
		/// </summary>
		public bool RequiresDiscountCalculation { get; private set; } = true;

		/// <summary>
		/// The flag is set before the callback runs, so a SetDiscountedPrice call made inside the
		/// callback can clear it again.
		/// </summary>
		public void RecalculateDiscount()
		{
			RequiresDiscountCalculation = true;
			_recalculateDiscountAction?.Invoke(this);
		}

		public ProductCatalogHintMessage HintMessage
		{
			get
			{
				return _hintMessage;
			}
			set
			{
				_hintMessage = value;
				OnPropertyChanged(nameof(HintMessage));
			}
		}

		public ValidatedQuantity Quantity { get; }

		public string AddButtonTitle => Strings.ProductCatalogAddButtonLabel;

		public string PlusButtonTitle => "+";

		public string MinusButtonTitle => "-";

		/// <summary>
		/// Each read of these properties creates a new SimpleCommand.
		/// </summary>
		public System.Windows.Input.ICommand AddButtonTappedCommand => new SimpleCommand(AddButtonTapped);

		public System.Windows.Input.ICommand PlusButtonTappedCommand => new SimpleCommand(PlusButtonTapped);

		public System.Windows.Input.ICommand MinusButtonTappedCommand => new SimpleCommand(MinusButtonTapped);

		public bool AddButtonEnabled
		{
			get
			{
				return _addButtonEnabled;
			}
			set
			{
				if (_addButtonEnabled == value)
				{
					return;
				}
				_addButtonEnabled = value;
				OnPropertyChanged(nameof(AddButtonEnabled));
			}
		}

		/// <summary>
		/// A quantity of 0 disables the add button and skips recalculation. A positive quantity
		/// enables the button and requests a new discount.
		/// </summary>
		private void OnQuantityChanged(object sender, EventArgs eventArgs)
		{
			var hasPositiveQuantity = Quantity.Value > 0.0M;
			_mainThreadDispatcher.Invoke(() => AddButtonEnabled = hasPositiveQuantity);
			if (hasPositiveQuantity)
			{
				RecalculateDiscount();
			}
		}

		private void PlusButtonTapped()
		{
			Quantity.Value += 1M;
		}

		private void MinusButtonTapped()
		{
			// Clamps at zero, so 0.5 becomes 0, not -0.5.
			Quantity.Value = Math.Max(Quantity.Value - 1M, 0M);
		}

		private void AddButtonTapped()
		{
			_addPositionAction.Invoke(this);
		}

		/// <summary>
		/// ClearPositionAssociation also unsubscribes from the linked position's quantity field.
		/// </summary>
		public override void OnUnload()
		{
			ClearPositionAssociation();
			Quantity.ValueChanged -= OnQuantityChanged;
			base.OnUnload();
		}

		#endregion

		private readonly IDeviceInfoProvider _deviceInfoProvider;

		private readonly IValueFormatterService _valueFormatterService;

		private readonly IMainThreadDispatcher _mainThreadDispatcher;

		private readonly Action<ProductCatalogListItemViewModel> _recalculateDiscountAction;

		private readonly Action<ProductCatalogListItemViewModel> _addPositionAction;

		private string _productPrice;

		private string _discountedProductPrice;

		private string _discountPercent;

		private ProductCatalogHintMessage _hintMessage;

		private bool _addButtonEnabled;

		/// <summary>
		/// Parses text input into a non-negative decimal with at most _scale fractional digits. It
		/// tracks whether the input is empty so that a cleared field shows as blank instead of 0.
		/// </summary>
		public class ValidatedQuantity : ValidatedValue<decimal, string>
		{
			#region Constructors

			public ValidatedQuantity(IDeviceInfoProvider deviceInfoProvider, int scale) : base(1M)
			{
				_scale = scale;
				_formatProvider = deviceInfoProvider.FormatCulture;
				// Uses the first character of the culture's currency decimal separator.
				_decimalSeparator = deviceInfoProvider.FormatCulture.NumberFormat.CurrencyDecimalSeparator[0];
			}
			#endregion

			protected override ValueValidationResult Validate(string inputValue, out decimal validatedValue)
			{
				// Empty input is accepted as 0 and marked empty, so ToInputValue gives back an
				// empty string.
				if (string.IsNullOrEmpty(inputValue))
				{
					_empty = true;
					validatedValue = default(decimal);
					return ValueValidationResult.Accepted;
				}

				// Both '.' and ',' become the culture's separator. With ',' as separator, "1.5"
				// becomes "1,5" and parses to 1.5.
				inputValue = inputValue.Replace('.', _decimalSeparator);
				inputValue = inputValue.Replace(',', _decimalSeparator);
				var success = decimal.TryParse(inputValue, NumberStyles.Float, _formatProvider, out validatedValue) &&
				              (validatedValue >= 0.0M && MatchesScale(validatedValue));
				// After rejected input, the field counts as empty only when the current value is
				// not positive.
				_empty = !success && !(Value > 0.0M);
				if (!success)
				{
					return ValueValidationResult.Rejected;
				}
				return ValueValidationResult.Accepted;
			}

			private bool MatchesScale(decimal value)
			{
				try
				{
					// With scale 2 the factor is 100: 1.25 gives Floor(125) / 100 = 1.25 and
					// passes, while 1.255 gives 1.25, which is below 1.255, so it fails. An
					// overflow in the decimal multiply is caught and rejects the value.
					var faktor = (int)Math.Pow(10.0, _scale);
					return value <= Math.Floor(value * faktor) / faktor;
				}
				catch (ArithmeticException)
				{
					return false;
				}
			}

			public override string ToInputValue()
			{
				if (_empty)
				{
					return string.Empty;
				}
				return Value.ToString(_formatProvider);
			}

			/// <summary>
			/// A positive value, for example 1 after tapping plus on an empty field, clears the
			/// empty flag so the number shows again.
			/// </summary>
			protected override void OnValueChanged()
			{
				if (Value > 0.0M && _empty)
				{
					_empty = false;
				}
				base.OnValueChanged();
			}

			private readonly int _scale;

			private readonly IFormatProvider _formatProvider;

			private readonly char _decimalSeparator;

			private bool _empty;
		}
	}
}
