/*
 * Measures, positions and draws one product catalog list entry: title, product number label,
 * image, description with a more/less toggle, current and struck-through original price, discount
 * percent, an optional hint box and a named child view holding item controls. Measure picks one of
 * two layouts from the available width and, as a side effect, stores each element's rectangle in
 * fields. Layout and Draw only read those rectangles, so they rely on Measure having run with the
 * current data. Two nested helpers keep their own measured rectangles, one for the more/less
 * toggle and one for the hint box, and property changes or a toggle call InvalidateSize to force a
 * new measure.
 */
using System;
using System.Linq;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
    public class ProductCatalogListItemRenderer : ChildOwnerViewRendererBase, ITapInteractiveRenderer, IBindableRenderer
    {
        private const double MARGIN_ITEM = 16;
        private const double PADDING_ITEM_CONTENT = 16;
        private const double SPACING_TITLE_NUMBER = 8;
        private const double SPACING_NUMBER_IMAGE = 16;
        private const double SPACING_IMAGE_DESCRIPTION = 16;
        private const double SPACING_TITLE_PRICE = 16;
        private const double SPACING_PRICE_DISCOUNTEDPRICE = 16;
        private const double SPACING_HINT_MESSAGE = 16;
        private const double SPACING_BUTTON_CONTAINER = 16;
        private const double SPACING_IMAGE_PRICE = 16;
        private const double FONTSIZE_TITLE = 22;
        private const double FONTSIZE_NUMBER = 14;
        private const double FONTSIZE_DESCRIPTION = 18;
        private const double FONTSIZE_PRICE = 22;
        private const double FONTSIZE_ORIGINAL_PRICE = 14;
        private const double FONTSIZE_DISCOUNT_PERCENT = 14;
        #region Fields

        /// <summary>
        /// The description is first measured with this line limit; the more/less button appears
        /// only when the text needs more lines than this.
        /// </summary>
        private const int MAX_LINES_PRODUCT_DESCRIPTION = 5;
        /// <summary>
        /// Holds the expanded state of the description across measures, so the state survives
        /// InvalidateSize and re-layout for as long as this renderer lives.
        /// </summary>
        private readonly MoreLessButtonRenderer _moreLessButtonRenderer = new MoreLessButtonRenderer();

        /// <summary>
        /// These rectangles are written only during measurement and read by Draw. A rectangle with
        /// empty size means the element is absent, and its Draw method then returns early.
        /// </summary>
        private CrossRect _productNameRect;
        private CrossRect _productNumberRect;
        private CrossRect _productDescriptionRect;
        private CrossRect _productPriceRect;
        private CrossRect _originalProductPriceRect;
        private CrossRect _productImageRect;
        private CrossRect _listItemControlsContainerRect;
        private CrossRect _discountPercentRect;
        /// <summary>
        /// Width that must remain after the image for the image to sit beside the description. With
        /// an image max width of 100, for example, content must be at least 100 + 200 = 300 wide
        /// for the side-by-side layout.
        /// </summary>
        private static double MIN_WIDTH_NEEDED_FOR_DESCRIPTION = Dimensions.ProductCatalogImageMaxWidth + 100;

        /// <summary>
        /// Fixed image box used whenever an image is bound; the bitmap is fitted into it with
        /// AspectFill when drawn.
        /// </summary>
        private static CrossSize ImageSize { get; } = new CrossSize(Dimensions.ProductCatalogImageMaxWidth, Dimensions.ProductCatalogImageMaxHeight);
        public override Color BackgroundColor { get; } = Colors.FormRecordBackground;

        /// <summary>
        /// Child views are looked up by this name in both Measure and Layout, so the child must be
        /// registered under exactly this string to be measured and placed.
        /// </summary>
        public const string VIEWNAME_LIST_ITEM_CONTROLS_CONTAINER = "ListItemControlsContainer";

        private string _discountedProductPrice;
        private ProductCatalogHintMessage _hintMessage;
        /// <summary>
        /// Starts with a null message, so its measure returns an empty size and it draws nothing
        /// until HintMessage is set.
        /// </summary>
        private HintMessageRenderer _hintMessageRenderer = new HintMessageRenderer(null);
        #endregion

        //Bindings
        public string ProductName { get; set; }
        public string ProductNumber { get; set; }
        public string ProductDescription { get; set; }
        public string ProductPrice { get; set; }
        public ICrossImage ProductImage { get; set; }

        /// <summary>
        /// Unlike the plain auto properties, this setter invalidates size because the discounted
        /// price changes which price is measured and whether the struck-through original price
        /// appears.
        /// </summary>
        public string DiscountedProductPrice
        {
            get
            {
                return _discountedProductPrice;
            }
            set
            {
                // Assigning an equal string skips invalidation, so repeated bindings with the same
                // value don't trigger a new measure.
                if (string.Equals(_discountedProductPrice, value))
                {
                    return;
                }
                _discountedProductPrice = value;
                InvalidateSize();
            }
        }

        public string DiscountPercent { get; set; }

        public ProductCatalogHintMessage HintMessage
        {
            get
            {
                return _hintMessage;
            }
            set
            {
                // Returns early only when both old and new values are null. Any other assignment,
                // even the same instance again, builds a fresh hint renderer, whose rectangles
                // start empty until the next measure.
                if (_hintMessage == null && value == null)
                {
                    return;
                }
                _hintMessage = value;
                _hintMessageRenderer = new HintMessageRenderer(value);
                InvalidateSize();
            }
        }

        /// <summary>
        /// Text shown for the product number, made from a localized label, a colon and the number.
        /// For the number "A-17" it yields the label followed by ": A-17". It is empty when no
        /// number is bound, which makes the number rectangle empty too.
        /// </summary>
        private string ProductNumberLabel
        {
            get
            {
                if (string.IsNullOrEmpty(ProductNumber))
                {
                    return string.Empty;
                }
                return Strings.ProductCatalogProductNumberLabel + ": " + ProductNumber;
            }
        }

        /// <summary>
        /// Binds each renderer property to the view model property of the same name. Apply commits
        /// the set, so properties bound after it would not be included.
        /// </summary>
        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var set = bindingFactory.CreateBindingSet<ProductCatalogListItemRenderer, ProductCatalogListItemViewModel>();
            set.Bind(renderer => renderer.ProductName, vm => vm.ProductName);
            set.Bind(renderer => renderer.ProductNumber, vm => vm.ProductNumber);
            set.Bind(renderer => renderer.ProductDescription, vm => vm.ProductDescription);
            set.Bind(renderer => renderer.ProductPrice, vm => vm.ProductPrice);
            set.Bind(renderer => renderer.DiscountPercent, vm => vm.DiscountPercent);
            set.Bind(renderer => renderer.DiscountedProductPrice, vm => vm.DiscountedProductPrice);
            set.Bind(renderer => renderer.HintMessage, vm => vm.HintMessage);
            set.Bind(renderer => renderer.ProductImage, vm => vm.ProductImage);
            set.Apply();
        }

        /// <summary>
        /// Height is computed from a content area inset by margin plus padding on both sides. For a
        /// width of 400, contentOrigin is (32, 16) and contentWidth is 400 − 32 − 32 = 336. The
        /// returned height is the content height plus 16 + 32 = 48 for bottom padding, margin and
        /// padding. The width is always the full width from the spec.
        /// </summary>
        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossViewCollection children, CrossSizeSpec sizeSpec)
        {
            CrossPoint contentOrigin = new CrossPoint(MARGIN_ITEM + PADDING_ITEM_CONTENT, PADDING_ITEM_CONTENT);
            double contentWidth = sizeSpec.WidthSpec.Dimension -
                                  (MARGIN_ITEM + PADDING_ITEM_CONTENT) - (MARGIN_ITEM + PADDING_ITEM_CONTENT);
            // Computing the content height also stores every element rectangle and the controls
            // container rectangle as a side effect.
            double contentHeight = CalculateContentHeight(measuringCanvas, contentOrigin, contentWidth, children) + PADDING_ITEM_CONTENT + (MARGIN_ITEM + PADDING_ITEM_CONTENT);

            return new CrossSize(sizeSpec.WidthSpec.Dimension, contentHeight);
        }

        /// <summary>
        /// Places only the controls container child, using the rectangle stored during Measure; the
        /// passed-in rect is not used, so a Layout without a prior Measure uses stale or default
        /// coordinates.
        /// </summary>
        public override void Layout(CrossViewCollection children, CrossRect rect)
        {
            ICrossView listItemControlsContainerView;
            if (children.TryGetView(VIEWNAME_LIST_ITEM_CONTROLS_CONTAINER, out listItemControlsContainerView))
            {
                listItemControlsContainerView.Layout(_listItemControlsContainerRect);
            }
        }

        /// <summary>
        /// Draw order sets paint order: the background first, then content, with the button and
        /// hint drawn last. Each step reads its rectangle from the last measure and skips empty
        /// ones.
        /// </summary>
        public override void Draw(ICrossCanvas canvas)
        {
            DrawBackground(canvas);
            DrawProductTitle(canvas);
            DrawProductNumber(canvas);
            DrawProductImage(canvas);
            DrawProductDescription(canvas);
            DrawProductPrice(canvas);
            DrawDiscountPercent(canvas);
            DrawOriginalProductPrice(canvas);
            DrawMoreLessButton(canvas);
            DrawHintMessage(canvas);
        }

        /// <summary>
        /// A tap inside the more/less button flips the expanded state. InvalidateSize then makes
        /// the next measure remeasure the description with or without the line limit; taps
        /// elsewhere change nothing.
        /// </summary>
        public void OnTapped(CrossPoint location)
        {
            if (_moreLessButtonRenderer.WasTapped(location))
            {
                InvalidateSize();
            }
        }

        /// <summary>
        /// Picks the layout. The image goes beside the description only when an image is bound and
        /// the width left after the image still reaches MIN_WIDTH_NEEDED_FOR_DESCRIPTION; otherwise
        /// everything stacks vertically.
        /// </summary>
        private double CalculateContentHeight(ICrossMeasuringCanvas measuringCanvas, CrossPoint contentOrigin, double contentWidth, CrossViewCollection children)
        {
            CrossSize productImageSize = CalculateProductImageSize();
            ICrossView listItemControlsContainerView;
            // A missing child leaves the view null, and the container size then comes back empty
            // instead of failing.
            children.TryGetView(VIEWNAME_LIST_ITEM_CONTROLS_CONTAINER, out listItemControlsContainerView);
            bool imageSupplied = !productImageSize.Equals(CrossSize.Empty);
            var showImageInDescription = imageSupplied && (contentWidth - ImageSize.Width >= MIN_WIDTH_NEEDED_FOR_DESCRIPTION);
            if (showImageInDescription)
            {
                return CalculateContentHeightForImageNextToDescription(measuringCanvas, contentOrigin, contentWidth, productImageSize,
                    listItemControlsContainerView);
            }
            return CalculateContentHeightForImageBelowDescription(measuringCanvas, contentOrigin, contentWidth, productImageSize, listItemControlsContainerView);
        }

        /// <summary>
        /// Stacks the title and number block, then the image with the price column aligned to its
        /// top right edge, then the description, the more/less button, a 16 gap, an optional hint
        /// and the controls container. currentPosition and contentHeight advance together so both
        /// track the running bottom edge.
        /// </summary>
        private double CalculateContentHeightForImageBelowDescription(ICrossMeasuringCanvas measuringCanvas, CrossPoint contentOrigin, double contentWidth,
            CrossSize productImageSize, ICrossView listItemControlsContainerView)
        {
            CrossPoint currentPosition = contentOrigin;
            double contentHeight = 0;

            CrossSize productNameSize = CalculateProductNameSize(measuringCanvas, contentWidth);
            _productNameRect = new CrossRect(currentPosition, productNameSize);
            currentPosition = currentPosition.Offset(0, productNameSize.Height);
            contentHeight += productNameSize.Height;

            double productNumberBlockHeight = CalculateProductNumberBlockHeight(measuringCanvas, contentWidth, currentPosition);
            currentPosition = currentPosition.Offset(0, productNumberBlockHeight);
            contentHeight += productNumberBlockHeight;

            // With no image the rectangle has empty size at this position, so the description
            // still starts 16 below this point.
            _productImageRect = new CrossRect(currentPosition, productImageSize);

            var productPriceSize = CalculateProductPriceSize(measuringCanvas, contentWidth);
            // The price is right-aligned to the content's right edge and top-aligned with the
            // image; the original price and discount percent are then stacked under it, each
            // right-aligned to the one above.
            _productPriceRect = new CrossRect(new CrossPoint(currentPosition.X + contentWidth - productPriceSize.Width, _productImageRect.Top), productPriceSize);
            var originalProductPriceSize = CalculateOriginalProductPriceSize(measuringCanvas, contentWidth);
            _originalProductPriceRect = new CrossRect(new CrossPoint(_productPriceRect.Right - originalProductPriceSize.Width, _productPriceRect.Bottom), originalProductPriceSize);
            CrossSize discountPercentSize = CalculateProductDiscountPercentSize(measuringCanvas);
            _discountPercentRect = new CrossRect(new CrossPoint(_originalProductPriceRect.Right - discountPercentSize.Width, _originalProductPriceRect.Bottom),
                discountPercentSize);

            // If any price line is wider than the room to the right of the image minus a 16 gap,
            // the image and everything after it move down by the three price heights plus 16. The
            // prices then stand alone above the image instead of beside it.
            if (_productPriceRect.Width > contentWidth - productImageSize.Width - 16 || _originalProductPriceRect.Width > contentWidth - productImageSize.Width - 16 || _discountPercentRect.Width > contentWidth - productImageSize.Width - 16)
            {
                var offset = _productPriceRect.Height + _originalProductPriceRect.Height + _discountPercentRect.Height + 16;
                _productImageRect = _productImageRect.Offset(0, offset);
                currentPosition = currentPosition.Offset(0, offset);
                contentHeight += offset;
            }


            // The description must be measured before the more/less button, because measuring it
            // sets ButtonVisible, which decides whether the button takes any height.
            CrossSize productDescriptionSize = CalculateProductDescriptionSize(measuringCanvas, contentWidth);
            _productDescriptionRect = new CrossRect(new CrossPoint(_productImageRect.Left, _productImageRect.Bottom + 16), productDescriptionSize);
            // Since currentPosition is at the image top, advancing by image height, the 16 gap and
            // the description height lands on the description's bottom edge.
            currentPosition = currentPosition.Offset(0, productImageSize.Height + 16 + productDescriptionSize.Height);
            contentHeight += productImageSize.Height + 16 + productDescriptionSize.Height;

            // The button sits directly under the description; a hidden button returns an empty
            // size and adds no height.
            var moreLessButtonSize = _moreLessButtonRenderer.MeasureRect(measuringCanvas, new CrossPoint(_productDescriptionRect.Left, _productDescriptionRect.Bottom));
            currentPosition = currentPosition.Offset(0, moreLessButtonSize.Height);
            contentHeight += moreLessButtonSize.Height;

            currentPosition = currentPosition.Offset(0, 16);
            contentHeight += 16;

            // A null hint message gives an empty size, so neither the hint height nor its trailing
            // 16 gap is added.
            var hintMessageSize = _hintMessageRenderer.MeasureRect(measuringCanvas, currentPosition, contentWidth);

            if (!hintMessageSize.IsEmpty)
            {
                currentPosition = currentPosition.Offset(0, hintMessageSize.Height);
                contentHeight += hintMessageSize.Height;

                currentPosition = currentPosition.Offset(0, 16);
                contentHeight += 16;
            }

            // The controls container is measured at exactly the content width and then forced to
            // that width, spanning the whole row from the content's left edge.
            var listItemControlsContainerSize = CalculateListItemControlsControlContainerSize(listItemControlsContainerView,
                CrossDimensionSpec.CreateExact(contentWidth));
            listItemControlsContainerSize = new CrossSize(contentWidth, listItemControlsContainerSize.Height);
            _listItemControlsContainerRect = new CrossRect(new CrossPoint(contentOrigin.X, currentPosition.Y),
                listItemControlsContainerSize);
            contentHeight += listItemControlsContainerSize.Height;

            return contentHeight;
        }

        /// <summary>
        /// Puts the prices on the title row at the right, the image at the left below it with the
        /// description beside it, then the hint and the controls container. For a content width of
        /// 600, prices may use up to 200 each; with a 80 wide price and a 60 wide original price
        /// the title gets 600 − 16 − 80 − 16 − 60 = 428.
        /// </summary>
        private double CalculateContentHeightForImageNextToDescription(ICrossMeasuringCanvas measuringCanvas, CrossPoint contentOrigin, double contentWidth,
                        CrossSize productImageSize, ICrossView listItemControlsContainerView)
        {
            CrossPoint currentPosition = contentOrigin;
            double contentHeight = 0;


            // Prices are measured first because their widths decide how much width the title may
            // wrap into.
            var pricesMaxWidth = contentWidth / 3;
            var productPriceSize = CalculateProductPriceSize(measuringCanvas, pricesMaxWidth);
            var originalProductPriceSize = CalculateOriginalProductPriceSize(measuringCanvas, pricesMaxWidth);
            var usedContentWidth = contentWidth - 16 - productPriceSize.Width - 16 - originalProductPriceSize.Width;

            CrossSize productNameSize = CalculateProductNameSize(measuringCanvas, usedContentWidth);
            _productNameRect = new CrossRect(currentPosition, productNameSize);

            currentPosition = currentPosition.Offset(0, productNameSize.Height);
            contentHeight += productNameSize.Height;

            // Only Y offsets have been applied, so currentPosition.X still equals the content's
            // left edge, and adding contentWidth reaches the right edge for right-aligning the
            // price.
            _productPriceRect = new CrossRect(new CrossPoint(currentPosition.X + contentWidth - productPriceSize.Width, _productNameRect.Top), productPriceSize);
            var xCoordinate = currentPosition.X + contentWidth - productPriceSize.Width - 16 - originalProductPriceSize.Width;
            var yCoordinate = _productPriceRect.Top;
            // The original price gets the taller of the two heights; with Middle vertical
            // alignment both prices then center on the same line.
            var originalPriceHeight = System.Math.Max(productPriceSize.Height, originalProductPriceSize.Height);
            _originalProductPriceRect = new CrossRect(new CrossPoint(xCoordinate, yCoordinate), new CrossSize(originalProductPriceSize.Width, originalPriceHeight));
            CrossSize discountPercentSize = CalculateProductDiscountPercentSize(measuringCanvas);
            _discountPercentRect = new CrossRect(new CrossPoint(_productPriceRect.Right - discountPercentSize.Width, _productPriceRect.Bottom),
                discountPercentSize);


            var productNumberBlockHeight = CalculateProductNumberBlockHeight(measuringCanvas, contentWidth, currentPosition);
            // The row below the title begins under whichever is tallest: the number block, the
            // price or the original price.
            var topElementsHeight = new double[] { productNumberBlockHeight, productPriceSize.Height, originalProductPriceSize.Height }.Max();
            currentPosition = currentPosition.Offset(0, topElementsHeight);
            contentHeight += topElementsHeight;

            _productImageRect = new CrossRect(currentPosition, productImageSize);

            // The description takes what is left of the row after the fixed image width and one
            // padding gap, which the layout choice guarantees is at least
            // MIN_WIDTH_NEEDED_FOR_DESCRIPTION.
            var descriptionWidth = contentWidth - ImageSize.Width - PADDING_ITEM_CONTENT;

            CrossSize productDescriptionSize = CalculateProductDescriptionSize(measuringCanvas, descriptionWidth);
            _productDescriptionRect = new CrossRect(new CrossPoint(_productImageRect.Right + PADDING_ITEM_CONTENT, _productImageRect.Top), productDescriptionSize);

            var moreLessButtonSize = _moreLessButtonRenderer.MeasureRect(measuringCanvas, new CrossPoint(_productDescriptionRect.Left, _productDescriptionRect.Bottom));
            // The row is as tall as the taller of the image and the description plus its button,
            // so short text never overlaps the next element.
            currentPosition = currentPosition.Offset(0, System.Math.Max(productDescriptionSize.Height + moreLessButtonSize.Height, productImageSize.Height));
            contentHeight += System.Math.Max(productDescriptionSize.Height + moreLessButtonSize.Height, productImageSize.Height);

            currentPosition = currentPosition.Offset(0, 16);
            contentHeight += 16;

            var hintMessageSize = _hintMessageRenderer.MeasureRect(measuringCanvas, currentPosition, contentWidth);

            if (!hintMessageSize.IsEmpty)
            {
                currentPosition = currentPosition.Offset(0, hintMessageSize.Height);
                contentHeight += hintMessageSize.Height;

                currentPosition = currentPosition.Offset(0, 16);
                contentHeight += 16;
            }

            // Here the container may be narrower than the content; it is measured with an at-most
            // width and then right-aligned by shifting its left edge by the unused width.
            var listItemControlsContainerSize = CalculateListItemControlsControlContainerSize(listItemControlsContainerView,
                CrossDimensionSpec.CreateAtMost(contentWidth));

            _listItemControlsContainerRect = new CrossRect(
                new CrossPoint(contentOrigin.X + (contentWidth - listItemControlsContainerSize.Width),
                    currentPosition.Y), listItemControlsContainerSize);
            contentHeight += (listItemControlsContainerSize.Height);

            return contentHeight;
        }

        /// <summary>
        /// Asks the child for its size under the given width rule with unconstrained height; with
        /// no child the result is an empty size.
        /// </summary>
        private CrossSize CalculateListItemControlsControlContainerSize(ICrossView listItemControlsContainerView, CrossDimensionSpec widthDimensionSpec)
        {
            if (listItemControlsContainerView == null)
            {
                return CrossSize.Empty;
            }
            return listItemControlsContainerView.Measure(new CrossSizeSpec(widthDimensionSpec, CrossDimensionSpec.CreateUnspecified()));
        }

        /// <summary>
        /// An empty or null name gives an empty size, which leaves the title rectangle empty so
        /// nothing is drawn.
        /// </summary>
        private CrossSize CalculateProductNameSize(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            if (!string.IsNullOrEmpty(ProductName))
            {
                return measuringCanvas.MeasureText(ProductName, CrossFont.Create(FONTSIZE_TITLE, CrossFontStyle.Regular), contentWidth);
            }
            return CrossSize.Empty;
        }

        /// <summary>
        /// Returns the height from the title bottom to where the image row starts, and stores the
        /// number rectangle as a side effect. Reassigning the currentPosition parameter only shifts
        /// the local copy used for that rectangle and does not move the caller's position.
        /// </summary>
        private double CalculateProductNumberBlockHeight(ICrossMeasuringCanvas measuringCanvas, double contentWidth, CrossPoint currentPosition)
        {
            double heightOfTheBlock = 0;

            // The 8 gap under the title is added only when both name and number exist; the
            // trailing 16 gap is added when either one exists. With both missing the block is 0
            // high and the image starts at the content top.
            double spacingBetweenTitleNumber = CalculateSpacingBetweenProductNameAndProductNumber();
            currentPosition = currentPosition.Offset(0, spacingBetweenTitleNumber);
            heightOfTheBlock += spacingBetweenTitleNumber;

            CrossSize productNumberSize = CalculateProductNumberSize(measuringCanvas, contentWidth);
            _productNumberRect = new CrossRect(currentPosition, productNumberSize);
            heightOfTheBlock += productNumberSize.Height;

            double spacingBetweenNumberImage = CalculateSpacingBetweenProductNumberAndProductImage();
            heightOfTheBlock += spacingBetweenNumberImage;

            return heightOfTheBlock;
        }

        private CrossSize CalculateProductNumberSize(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            if (!string.IsNullOrEmpty(ProductNumberLabel))
            {
                return measuringCanvas.MeasureText(ProductNumberLabel, CrossFont.Create(FONTSIZE_NUMBER, CrossFontStyle.Regular), contentWidth);
            }

            return CrossSize.Empty;
        }

        /// <summary>
        /// Returns 8 only when a name and a number are both present; with either missing there is
        /// nothing to separate, so it returns 0.
        /// </summary>
        private double CalculateSpacingBetweenProductNameAndProductNumber()
        {
            if (!string.IsNullOrEmpty(ProductName) && !string.IsNullOrEmpty(ProductNumber))
            {
                return SPACING_TITLE_NUMBER;
            }
            return 0;
        }

        /// <summary>
        /// Returns 16 when a name or a number is present, so the image keeps a gap from whatever
        /// text is above it; with neither it returns 0.
        /// </summary>
        private double CalculateSpacingBetweenProductNumberAndProductImage()
        {
            if (!string.IsNullOrEmpty(ProductName) || !string.IsNullOrEmpty(ProductNumber))
            {
                return SPACING_IMAGE_PRICE;
            }
            return 0;
        }

        /// <summary>
        /// Any bound image gets the same fixed box size regardless of its own pixel dimensions;
        /// with no image the size is empty.
        /// </summary>
        private CrossSize CalculateProductImageSize()
        {
            if (ProductImage == null)
            {
                return CrossSize.Empty;
            }
            return ImageSize;
        }

        /// <summary>
        /// Measures up to five lines and learns whether the text was cut. If it was cut and the
        /// user has expanded it, it measures again with no line limit. It also sets ButtonVisible,
        /// so this must run before the button is measured; with no description the button is
        /// hidden.
        /// </summary>
        private CrossSize CalculateProductDescriptionSize(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            CrossSize productDescriptionSize;
            bool needsExpandingButton;
            if (!string.IsNullOrEmpty(ProductDescription))
            {
                productDescriptionSize = measuringCanvas.MeasureText(ProductDescription, CrossFont.Create(FONTSIZE_DESCRIPTION, CrossFontStyle.Regular), contentWidth,
                    MAX_LINES_PRODUCT_DESCRIPTION, out needsExpandingButton);
                if (needsExpandingButton && _moreLessButtonRenderer.DescriptionIsExpanded)
                {
                    productDescriptionSize = measuringCanvas.MeasureText(ProductDescription, CrossFont.Create(FONTSIZE_DESCRIPTION, CrossFontStyle.Regular), contentWidth);
                }
            }
            else
            {
                productDescriptionSize = CrossSize.Empty;
                needsExpandingButton = false;
            }

            _moreLessButtonRenderer.ButtonVisible = needsExpandingButton;

            return productDescriptionSize;
        }

        /// <summary>
        /// A discounted price, when present, replaces the normal price as the main price; otherwise
        /// the normal price is measured, and with neither the size is empty.
        /// </summary>
        private CrossSize CalculateProductPriceSize(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            if (!string.IsNullOrEmpty(DiscountedProductPrice))
            {
                var discountedPriceSize = measuringCanvas.MeasureText(DiscountedProductPrice, CrossFont.Create(FONTSIZE_PRICE, CrossFontStyle.Regular), contentWidth);
                return discountedPriceSize;
            }
            if (!string.IsNullOrEmpty(ProductPrice))
            {
                var normalPriceSize = measuringCanvas.MeasureText(ProductPrice, CrossFont.Create(FONTSIZE_PRICE, CrossFontStyle.Regular), contentWidth);
                return normalPriceSize;
            }
            return CrossSize.Empty;
        }

        /// <summary>
        /// Measured without a width limit, so the discount text stays on one line however narrow
        /// the item is.
        /// </summary>
        private CrossSize CalculateProductDiscountPercentSize(ICrossMeasuringCanvas measuringCanvas)
        {
            if (!string.IsNullOrEmpty(DiscountPercent))
            {
                var discountPercentSize = measuringCanvas.MeasureText(DiscountPercent, CrossFont.Create(FONTSIZE_DISCOUNT_PERCENT, CrossFontStyle.Regular));
                return discountPercentSize;
            }
            return CrossSize.Empty;
        }

        /// <summary>
        /// The original price appears only when both a normal and a discounted price exist; it is
        /// then the normal price at the smaller font, drawn struck through.
        /// </summary>
        private CrossSize CalculateOriginalProductPriceSize(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            if (!string.IsNullOrEmpty(ProductPrice) && !string.IsNullOrEmpty(DiscountedProductPrice))
            {
                var originalPriceSize = measuringCanvas.MeasureText(ProductPrice, CrossFont.Create(FONTSIZE_ORIGINAL_PRICE, CrossFontStyle.Regular), contentWidth);
                return originalPriceSize;
            }
            return CrossSize.Empty;
        }

        private void DrawBackground(ICrossCanvas canvas)
        {
            // Paints a panel over the whole canvas, inset by PADDING_ITEM_CONTENT on three sides
            // and by zero on the fourth, following the order of Shrink's parameters.
            var fullSizeRect = new CrossRect(new CrossPoint(0, 0), canvas.Size);
            var containerRect = fullSizeRect.Shrink(PADDING_ITEM_CONTENT, 0, PADDING_ITEM_CONTENT, PADDING_ITEM_CONTENT);
            canvas.DrawRectangle(containerRect, CrossPen.Clear, CrossBrush.CreateSolid(Colors.FieldGroupContainerBackground));
        }

        private void DrawProductTitle(ICrossCanvas canvas)
        {
            if (_productNameRect.Size.IsEmpty)
            {
                return;
            }
            // NoClip lets wrapped title lines paint even if they reach past the measured
            // rectangle.
            canvas.DrawText(ProductName, _productNameRect, CrossFont.Create(FONTSIZE_TITLE, CrossFontStyle.Regular), Colors.FieldGroupCaptionTextColor, CrossTextHorizontalAlignment.Left,
                                                    CrossTextVerticalAlignment.Top, CrossTextOptions.None | CrossTextOptions.NoClip);
        }

        private void DrawProductNumber(ICrossCanvas canvas)
        {
            if (_productNumberRect.Size.IsEmpty)
            {
                return;
            }
            canvas.DrawText(ProductNumberLabel, _productNumberRect, CrossFont.Create(FONTSIZE_NUMBER, CrossFontStyle.Regular), Colors.FieldGroupCaptionTextColor, CrossTextHorizontalAlignment.Left,
                CrossTextVerticalAlignment.Top, CrossTextOptions.None | CrossTextOptions.NoClip);
        }

        private void DrawProductImage(ICrossCanvas canvas)
        {
            if (_productImageRect.Size.IsEmpty)
            {
                return;

            }
            // AspectFill fills the whole fixed image box, cropping the bitmap where its aspect
            // ratio differs from the box.
            canvas.DrawImage(ProductImage, _productImageRect, CrossImageScaling.AspectFill, 1.0f);
        }

        private void DrawProductDescription(ICrossCanvas canvas)
        {
            if (_productDescriptionRect.Size.IsEmpty)
            {
                return;
            }
            canvas.DrawText(ProductDescription, _productDescriptionRect, CrossFont.Create(FONTSIZE_DESCRIPTION, CrossFontStyle.Regular), Colors.FieldGroupCaptionTextColor,
                CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, CrossTextOptions.None | CrossTextOptions.NoClip);
        }

        private void DrawProductPrice(ICrossCanvas canvas)
        {
            if (_productPriceRect.Size.IsEmpty)
            {
                return;
            }
            Color textColor;
            string priceToDraw;
            CrossFont font;
            // The discounted price, when present, is drawn in the discount color in place of the
            // normal price, matching which string CalculateProductPriceSize measured.
            if (string.IsNullOrEmpty(DiscountedProductPrice))
            {
                textColor = Colors.FieldGroupCaptionTextColor;
                priceToDraw = ProductPrice;
                font = CrossFont.Create(FONTSIZE_PRICE, CrossFontStyle.Regular);
            }
            else
            {
                textColor = Colors.ProductCatalogDiscountedPriceTextColor;
                priceToDraw = DiscountedProductPrice;
                font = CrossFont.Create(FONTSIZE_PRICE, CrossFontStyle.Regular);
            }
            canvas.DrawText(priceToDraw, _productPriceRect, font, textColor, CrossTextHorizontalAlignment.Left,
                CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
        }

        private void DrawDiscountPercent(ICrossCanvas canvas)
        {
            if (_discountPercentRect.Size.IsEmpty)
            {
                return;
            }
            // Right alignment keeps the percent flush with the price column's right edge above it.
            canvas.DrawText(DiscountPercent, _discountPercentRect, CrossFont.Create(FONTSIZE_DISCOUNT_PERCENT, CrossFontStyle.Regular), Colors.ProductCatalogDiscountPercentTextColor, CrossTextHorizontalAlignment.Right,
            CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
        }

        private void DrawOriginalProductPrice(ICrossCanvas canvas)
        {
            if (_originalProductPriceRect.Size.IsEmpty)
            {
                return;
            }
            // Strikethrough marks the normal price as superseded by the discounted one drawn in
            // the main price slot.
            canvas.DrawText(ProductPrice, _originalProductPriceRect, CrossFont.Create(FONTSIZE_ORIGINAL_PRICE, CrossFontStyle.Regular), Colors.FieldGroupCaptionTextColor, CrossTextHorizontalAlignment.Left,
                CrossTextVerticalAlignment.Middle, CrossTextOptions.None | CrossTextOptions.Strikethrough);
        }

        private void DrawMoreLessButton(ICrossCanvas canvas)
        {
            _moreLessButtonRenderer.DrawRect(canvas);
        }

        private void DrawHintMessage(ICrossCanvas canvas)
        {
            _hintMessageRenderer.DrawRect(canvas);
        }

        /// <summary>
        /// Owns the expanded state of the description and the rectangle of its toggle. The parent
        /// sets ButtonVisible while measuring the description, then calls MeasureRect to place the
        /// button, DrawRect to paint it and WasTapped for hit testing.
        /// </summary>
        private class MoreLessButtonRenderer
        {
            private const double FONTSIZE_MORE_LESS_BUTTON = 18;
            private const double SIZE_ARROW_ICON = 24;

            public bool ButtonVisible { get; set; }
            public bool DescriptionIsExpanded { get; private set; }

            private CrossRect _containerRect;
            private CrossFont Font { get; } = CrossFont.Create(FONTSIZE_MORE_LESS_BUTTON,CrossFontStyle.Regular);

            private ICrossImage MoreIcon { get; } = CrossImage.FromResource("icon_arrow_blue_down");
            private ICrossImage LessIcon { get; } = CrossImage.FromResource("icon_arrow_blue_up");

            /// <summary>
            /// Label and arrow switch together with the state: while expanded they offer to show
            /// less, otherwise more.
            /// </summary>
            private ICrossImage Icon => DescriptionIsExpanded ? LessIcon : MoreIcon;

            private CrossSize IconRectSize => new CrossSize(32, 32);

            private double IconPadding => 4;

            private string Text => DescriptionIsExpanded ? Strings.ProductCatalogDescriptionLessLabel : Strings.ProductCatalogDescriptionMoreLabel;

            public MoreLessButtonRenderer()
            {
                _containerRect = new CrossRect();
            }

            /// <summary>
            /// Hit tests against the rectangle from the last measure; a hit flips the expanded
            /// state and returns true so the owner can invalidate its size.
            /// </summary>
            public bool WasTapped(CrossPoint location)
            {
                if (_containerRect.Contains(location))
                {
                    ToggleDescriptionExpandedState();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Size is the text width plus a 32 wide icon slot, with a height of at least 32. For
            /// text of 60 × 22 the result is 92 × 32. When hidden, the rectangle keeps the position
            /// but has empty size, so DrawRect skips it.
            /// </summary>
            public CrossSize MeasureRect(ICrossMeasuringCanvas measuringCanvas, CrossPoint buttonPosition)
            {
                if (ButtonVisible)
                {
                    CrossSize textSize = measuringCanvas.MeasureText(Text, CrossFont.Create(FONTSIZE_MORE_LESS_BUTTON, CrossFontStyle.Regular));
                    textSize = textSize.Expand(IconRectSize.Width, 0);
                    if (textSize.Height < IconRectSize.Height)
                    {
                        textSize = textSize.Expand(0, IconRectSize.Height - textSize.Height);
                    }

                    var containerRectSize = textSize;

                    _containerRect = new CrossRect(buttonPosition, containerRectSize);
                }
                else
                {
                    _containerRect = new CrossRect(buttonPosition, CrossSize.Empty);
                }
                return _containerRect.Size;
            }

            public void DrawRect(ICrossCanvas canvas)
            {
                if (_containerRect.Size.IsEmpty)
                {
                    return;
                }
                // The text is laid out over the whole rectangle with left alignment, so the icon
                // slot at the right end stays clear of the text.
                canvas.DrawText(Text, _containerRect, Font, Colors.BusinessCardCompanyLinkColorActive, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
                
                // The 24 × 24 arrow starts 4 inside the 32 wide slot at the right end and 4 below
                // the top, which centers it in a 32 × 32 area.
                var productNumberX = _containerRect.Right - IconRectSize.Width + IconPadding;
                var productNumberY = _containerRect.Top + IconPadding;
                canvas.DrawImage(Icon, new CrossRect(productNumberX, productNumberY, SIZE_ARROW_ICON, SIZE_ARROW_ICON), CrossImageScaling.AspectFit, 1.0f);
            }

            private void ToggleDescriptionExpandedState()
            {
                DescriptionIsExpanded = !DescriptionIsExpanded;
            }
        }

        /// <summary>
        /// Holds one hint message, fixed at construction, and lays it out as a colored box with an
        /// icon at the left and wrapped text beside it. The owner replaces the whole instance when
        /// the message changes. A null message measures as empty and draws nothing.
        /// </summary>
        private class HintMessageRenderer
        {
            private const double FONTSIZE_HINT_MESSAGE = 16;
            private const double PADDING_HINT_MESSAGE = 8;
            private const double MARGIN_ICON_TOP_EXTRA = 3;

            private readonly ProductCatalogHintMessage _productCatalogHintMessage;

            private CrossRect _containerRect;
            private CrossRect _iconRect;
            private CrossRect _messageRect;

            private CrossFont Font { get; } = CrossFont.Create(FONTSIZE_HINT_MESSAGE, CrossFontStyle.Regular);
            private ICrossImage InfoIcon { get; } = CrossImage.FromResource("notification_icon_hint");
            private ICrossImage WarningIcon { get; } = CrossImage.FromResource("status_warning");
            private CrossSize HintMessageIconSize => new CrossSize(16, 16);

            public HintMessageRenderer(ProductCatalogHintMessage productCatalogHintMessage)
            {
                _productCatalogHintMessage = productCatalogHintMessage;

                _containerRect = new CrossRect();
                _iconRect = new CrossRect();
                _messageRect = new CrossRect();
            }

            public CrossSize MeasureRect(ICrossMeasuringCanvas measuringCanvas, CrossPoint messagePosition, double contentWidth)
            {
                if (_productCatalogHintMessage != null)
                {
                    // The text width leaves room for three paddings and the icon. For a content
                    // width of 336 this is 336 − 24 − 16 = 296, and the box height is the larger
                    // of the icon and text heights plus 16. A 40 high text gives a 56 high box.
                    var textSize = measuringCanvas.MeasureText(_productCatalogHintMessage.Message, CrossFont.Create(FONTSIZE_HINT_MESSAGE, CrossFontStyle.Regular), contentWidth - (3 * PADDING_HINT_MESSAGE) - HintMessageIconSize.Width);
                    var containerRectHeight = System.Math.Max(HintMessageIconSize.Height, textSize.Height) + (2 * PADDING_HINT_MESSAGE);
                    var containerRectSize = new CrossSize(contentWidth, containerRectHeight);

                    var containerRect = new CrossRect(messagePosition, containerRectSize);
                    // The icon rectangle must be computed before the message rectangle, because
                    // GetMessageRect reads _iconRect to place the text after the icon.
                    _iconRect = GetIconRect(containerRect);
                    _messageRect = GetMessageRect(containerRect);
                    _containerRect = containerRect;
                }
                else
                {
                    _containerRect = new CrossRect(messagePosition, CrossSize.Empty);
                }
                return _containerRect.Size;
            }

            public void DrawRect(ICrossCanvas canvas)
            {
                if (_containerRect.Size.IsEmpty)
                {
                    return;
                }
                // Reaching here means the box has a size, which only happens with a non-null
                // message, so the type checks in BackgroundColor and Icon have a message to read.
                canvas.DrawRectangle(_containerRect, CrossPen.Clear, CrossBrush.CreateSolid(BackgroundColor));
                canvas.DrawImage(Icon, _iconRect);
                canvas.DrawText(_productCatalogHintMessage.Message, _messageRect, Font, Colors.FieldGroupCaptionTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, CrossTextOptions.None | CrossTextOptions.NoClip);
            }

            private CrossRect GetIconRect(CrossRect containerRect)
            {
                var iconX = containerRect.Left + PADDING_HINT_MESSAGE;
                // The extra 3 lowers the icon below the text's top padding, so the icon sits
                // closer to the first text line than to the box edge.
                var iconY = containerRect.Top + PADDING_HINT_MESSAGE + MARGIN_ICON_TOP_EXTRA;

                var iconRect = new CrossRect(new CrossPoint(iconX, iconY), HintMessageIconSize);
                _iconRect = iconRect;
                return iconRect;
            }

            private CrossRect GetMessageRect(CrossRect containerRect)
            {
                // The text starts one padding after the icon's right edge. With the box at x = 0
                // that is 8 + 16 + 8 = 32, and its width is the box width minus the icon and three
                // paddings, the same width used when measuring.
                var messageX = _iconRect.Right + PADDING_HINT_MESSAGE;
                var messageY = containerRect.Top + PADDING_HINT_MESSAGE;
                var messageWidth = containerRect.Width - _iconRect.Width - (3 * PADDING_HINT_MESSAGE);
                // The message rectangle takes the full box height even though it starts one
                // padding down; drawing with NoClip keeps the text from being cut at that edge.
                var messageHeight = containerRect.Height;

                var messageRect = new CrossRect(messageX, messageY, messageWidth, messageHeight);
                _messageRect = messageRect;
                return messageRect;
            }

            private Color BackgroundColor
            {
                get
                {
                    // The one-position hint is informational; any other type gets the warning background and icon.
                    if (_productCatalogHintMessage.HintMessageType != ProductCatalogHintMessageType.AlreadyContainedInOnePosition)
                    {
                        return Colors.MessageBlockWarnBackgroundColor;
                    }
                    return Colors.MessageBlockInfoBackgroundColor;
                }
            }

            private ICrossImage Icon
            {
                get
                {
                    // This is the same type test as BackgroundColor, so the icon and the
                    // background always come from the same category.
                    if (_productCatalogHintMessage.HintMessageType != ProductCatalogHintMessageType.AlreadyContainedInOnePosition)
                    {
                        return WarningIcon;
                    }
                    return InfoIcon;
                }
            }
        }
    }
}
