/*
 * Renders the tag suggestions listed under a search field. The list calls CreateItemRenderer once
 * per item, and each item renderer binds its title, category and type to a TagViewModel. Each
 * property setter invalidates drawing, so Draw repaints from the latest bound values. Measure
 * returns a fixed row height. Draw paints a colored type strip on the left, then either a single
 * vertically centered title or a title stacked above an icon and category line.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
	public class SearchFieldTagSuggestionsListRenderer : IListRenderer
	{
		public Color BackgroundColor => Color.Transparent;

		/// <summary>
		/// Matches the fixed height that Measure returns, so the list's estimate agrees with the
		/// real row height.
		/// </summary>
		public double? EstimatedItemHeight => Dimensions.TagSuggestionItemHeight;

		public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
		{
			// The view model argument is ignored. Every item gets a new renderer, and its data
			// arrives through the bindings set up in CreateBindings.
			return new SearchFieldTagSuggestionItemRenderer();
		}

		#region Item Renderer

		private class SearchFieldTagSuggestionItemRenderer : ViewRendererBase, IBindableRenderer
		{
			private static readonly CrossFont TitleFont = CrossFont.Create(Dimensions.TagSuggestionItemTitleFontSize, CrossFontStyle.Light);
			private static readonly CrossFont CategoryFont = CrossFont.Create(Dimensions.TagSuggestionItemCategoryFontSize, CrossFontStyle.Light);

			/// <summary>
			/// An instance field, so each item renderer loads its own copy of the icon when it is
			/// constructed.
			/// </summary>
			private readonly ICrossImage _categoryIcon = CrossImage.FromResource("widget_tags_category_small");

			private CoreTagType _type;
			private string _title;
			private string _category;

			public override Color BackgroundColor => Color.Transparent;

			/// <summary>
			/// Private, yet still bound to the view model's Type in CreateBindings through the
			/// expression-based binding set.
			/// </summary>
			private CoreTagType Type
			{
				get { return _type; }
				set
				{
					_type = value;
					InvalidateDrawing();
				}
			}

			public string Title
			{
				get { return _title; }
				set
				{
					_title = value;
					InvalidateDrawing();
				}
			}

			public string Category
			{
				get { return _category; }
				set
				{
					_category = value;
					InvalidateDrawing();
				}
			}

			public void CreateBindings(IRendererBindingFactory bindingFactory)
			{
				var bindingSet = bindingFactory.CreateBindingSet<
					SearchFieldTagSuggestionItemRenderer, TagViewModel>();

				bindingSet.Bind(renderer => renderer.Title, viewModel => viewModel.Title);
				bindingSet.Bind(renderer => renderer.Category, viewModel => viewModel.Category);
				bindingSet.Bind(renderer => renderer.Type, viewModel => viewModel.Type);

				bindingSet.Apply();
			}

			public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
			{
				// With no width constraint the row reports an empty size. Otherwise it takes the
				// full offered width and the fixed item height.
				if (sizeSpec.WidthSpec.Unspecified)
					return CrossSize.Empty;

				var height = Dimensions.TagSuggestionItemHeight;

				return new CrossSize(sizeSpec.WidthSpec.Dimension, height);
			}

			public override void Draw(ICrossCanvas canvas)
			{
				// Type indicator
				Color color;
				// A default or unlisted type gives a transparent strip. The text is still offset
				// by the strip's width, so rows stay aligned.
				switch (Type)
				{
					case CoreTagType.User:
						color = Colors.TagUserBorder;
						break;
					case CoreTagType.ThirdParty:
						color = Colors.TagThirdPartyBorder;
						break;
					case CoreTagType.Aia:
						color = Colors.TagDorvivioBorder;
						break;
					default:
						color = Color.Transparent;
						break;
				}
				canvas.DrawRectangle(
					new CrossRect(0, 0, Dimensions.TagSuggestionItemTypeIndicatorWidth, canvas.Size.Height),
					CrossPen.Clear,
					CrossBrush.CreateSolid(color),
					0);

				var x = Dimensions.TagSuggestionItemTypeIndicatorWidth + Dimensions.TagSuggestionItemHorizontalPadding;
				// Padding is applied on both sides of the text. With a width of 300, a strip of 4
				// and padding of 12, x is 16 and textWidth is 272.
				var textWidth = canvas.Size.Width - x - Dimensions.TagSuggestionItemHorizontalPadding;
				if (string.IsNullOrEmpty(Category))
				{
					// Centered title with no category

					canvas.DrawText(
						Title, new CrossRect(x, 0, textWidth, canvas.Size.Height),
						TitleFont,
						Colors.ListWidgetItemMainText,
						CrossTextHorizontalAlignment.Left,
						CrossTextVerticalAlignment.Middle,
						CrossTextOptions.Ellipsize);
				}
				else
				{
					// Title and Category

					var titleHeight = canvas.MeasureText(Title, TitleFont).Height;
					var categoryHeight = canvas.MeasureText(Category, CategoryFont).Height;
					// The second line is at least as tall as the icon, so the icon is not squeezed
					// when the category text is shorter than it.
					var categoryIconSize = Math.Max(categoryHeight, Dimensions.TagSuggestionItemCategoryIconSize);

					var contentHeight = titleHeight + categoryIconSize;
					// Centers the two-line block within the fixed item height. With a height of
					// 60, a title of 20 and a second line of 16, the block starts at 12.
					var contentTop = (Dimensions.TagSuggestionItemHeight - contentHeight) / 2;

					// Title
					canvas.DrawText(
						Title, new CrossRect(x, contentTop, textWidth, titleHeight),
						TitleFont,
						Colors.ListWidgetItemMainText,
						CrossTextHorizontalAlignment.Left,
						CrossTextVerticalAlignment.Top,
						CrossTextOptions.Ellipsize);
					// Moves down past the title so the icon and category share the line below it.
					contentTop += titleHeight;

					// Category icon
					canvas.DrawImage(
						_categoryIcon,
						new CrossRect(x, contentTop, Dimensions.TagSuggestionItemCategoryIconSize, categoryIconSize),
						CrossImageScaling.AspectFit,
						1f);

					// Category
					var categoryLeft = x + Dimensions.TagSuggestionItemCategoryIconSize + Dimensions.TagSuggestionItemCategoryIconTextSpacing;
					// Subtracts the icon and spacing so the category text ends at the same right
					// edge as the title.
					var categoryWidth = textWidth - Dimensions.TagSuggestionItemCategoryIconSize - Dimensions.TagSuggestionItemCategoryIconTextSpacing;

					canvas.DrawText(
						Category, new CrossRect(categoryLeft, contentTop, categoryWidth, categoryIconSize),
						CategoryFont,
						Colors.ListWidgetItemSecondaryText,
						CrossTextHorizontalAlignment.Left,
						CrossTextVerticalAlignment.Middle,
						CrossTextOptions.Ellipsize);
				}
			}
		}

		#endregion
	}
}
