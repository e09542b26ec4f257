using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Rendering.Renderers
{
	/// <summary>
	/// A view renderer for rendering collections of chips.
	/// </summary>
	public abstract class ChipsRenderer: ViewRendererBase, IPointerInteractiveRenderer, ITapInteractiveRenderer
	{
		#region Private Fields

		private readonly CrossFont _font = CrossFont.Create (18);
		private readonly List<RenderableChipGroup> _chipGroups = new List<RenderableChipGroup> ();

		private CrossBrush _hoverOverlayBrush;
		private RenderableChip _hoveredChip;
		private bool _removeButtonHovered;
		private bool _displayLimited;
		private bool _contentHeightLimited;

		private double _paddingLeft;
		private double _paddingTop;
		private double _paddingRight;
		private double _paddingBottom;

		#endregion

		#region Abstract Property Definitions

		/// <summary>
		/// The color to be used to overlay chips when the pointer or focus is hovering over them.
		/// </summary>
		protected abstract Color ChipHoverOverlayColor { get; }

		/// <summary>
		/// The fixed height of chips, in DIPs.
		/// </summary>
		protected abstract double ChipHeight { get; }

		/// <summary>
		/// The size of the square that will be used for chip icons.
		/// </summary>
		protected abstract double ChipIconSize { get; }

		/// <summary>
		/// The horizontal padding for chips, in DIPs.
		/// </summary>
		protected abstract double ChipHorizontalPadding { get; }

		/// <summary>
		/// The spacing to be used between chips, both horizontally and vertically, in DIPs.
		/// </summary>
		protected abstract double ChipSpacing { get; }

		/// <summary>
		/// The additional spacing to be used between chips, when the chip groups
		/// are broken to a new line, in DIPs.
		/// </summary>
		protected abstract double ChipGroupSpacing { get; }

		/// <summary>
		/// Returns the width of the button that will be used to remove chips (ignored if <see cref="ChipRemovedCommand"/> is not set).
		/// </summary>
		protected abstract double ChipRemoveButtonWidth { get; }

		/// <summary>
		/// Returns the size of the square that will be used to draw the removal button (ignored if <see cref="ChipRemovedCommand"/> is not
		/// set).
		/// </summary>
		protected abstract double ChipRemoveButtonIconSize { get; }

		#endregion

		#region Public Properties

		private IEnumerable<RenderableChip> AllChips =>
			_chipGroups.SelectMany (chipGroup => chipGroup);

		/// <summary>
		/// Determines whether the content height of the widget is limited. Changing this value will call
		/// <see cref="ViewRendererBase.InvalidateSize"/> if required.
		/// </summary>
		public bool ContentHeightLimited
		{
			get { return _contentHeightLimited; }
			set
			{
				// Skips InvalidateSize when nothing changed. The padding setters below always
				// invalidate.
				if (_contentHeightLimited == value)
				{
					return;
				}
				_contentHeightLimited = value;
				InvalidateSize ();
			}
		}

		/// <summary>
		/// The command, if any, to be executed when a tap is performed somewhere other
		/// than on a chip
		/// </summary>
		public ICommand TapCommand { get; set; }

		/// <summary>
		/// The command to be executed when a chip is tapped.
		/// </summary>
		public ICommand ChipTappedCommand { get; set; }

		/// <summary>
		/// The command to be executed when a chip is removed.
		/// </summary>
		public ICommand ChipRemovedCommand { get; set; }

		/// <summary>
		/// Without a tap or remove command, hovering and chip hit tests are skipped entirely.
		/// </summary>
		private bool ChipsTappable => ChipTappedCommand != null;

		private bool ChipsRemovable => ChipRemovedCommand != null;

		/// <summary>
		/// Padding to be added to the left side of the widget, in DIPs.
		/// </summary>
		public double PaddingLeft
		{
			get { return _paddingLeft; }
			set
			{
				_paddingLeft = value;
				InvalidateSize ();
			}
		}

		/// <summary>
		/// Padding to be added to the top of the widget, in DIPs.
		/// </summary>
		public double PaddingTop
		{
			get { return _paddingTop; }
			set
			{
				_paddingTop = value;
				InvalidateSize ();
			}
		}

		/// <summary>
		/// Padding to be added to the right of the widget, in DIPs.
		/// </summary>
		public double PaddingRight
		{
			get { return _paddingRight; }
			set
			{
				_paddingRight = value;
				InvalidateSize ();
			}
		}

		/// <summary>
		/// Padding to be added to the bottom of the widget, in DIPs.
		/// </summary>
		public double PaddingBottom
		{
			get { return _paddingBottom; }
			set
			{
				_paddingBottom = value;
				InvalidateSize ();
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// To be called by subclasses when preparing for incrementally adding chips to the collection. If this method isn't called before adding chips, subsequently added chips
		/// would be added to the last chip group - however, typically chips would be added and this method would be called then, in order to apply updated
		/// chips to the widget.
		/// </summary>
		protected void ResetChipGroups ()
		{
			// Hover state is cleared together with the groups so that no reference to a discarded
			// chip stays behind.
			_chipGroups.Clear ();
			_hoveredChip = null;
			_removeButtonHovered = false;
		}

		/// <summary>
		/// Used in conjunction with <see cref="ResetChipGroups"/>; subclasses would call this method to start a new group of chips.
		/// </summary>
		/// <returns>The new chip group.</returns>
		protected IRenderableChipGroup AppendNewChipGroup ()
		{
			var chipGroup = new RenderableChipGroup ();
			_chipGroups.Add (chipGroup);
			return chipGroup;
		}

		#endregion

		#region Measurement

		/// <summary>
		/// Measures the content, then caps the height first by ContentLimitHeight (only when
		/// ContentHeightLimited is set) and then by the height spec. _displayLimited records
		/// whether content was cut off, and Draw uses it for the fade.
		/// </summary>
		public override CrossSize Measure (ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
		{
			var contentSize = CalculateChipRects (measuringCanvas, sizeSpec.WidthSpec);
			var height = contentSize.Height;

			if (ContentHeightLimited && ContentLimitHeight != null && height > ContentLimitHeight.Value)
			{
				height = ContentLimitHeight.Value;
			}

			// Exact always takes the spec height, even if that is taller than the content.
			// AtMost only shrinks.
			if (sizeSpec.HeightSpec.Mode == CrossDimensionSpecMode.Exact ||
				sizeSpec.HeightSpec.Mode == CrossDimensionSpecMode.AtMost && height > sizeSpec.HeightSpec.Dimension)
			{
				height = sizeSpec.HeightSpec.Dimension;
			}

			_displayLimited = contentSize.Height > height;

			return new CrossSize (contentSize.Width, height);
		}

		#endregion

		#region Drawing

		public override void Draw (ICrossCanvas canvas)
		{
			foreach (var chip in AllChips)
			{
				if (chip.Rect.Size.IsEmpty)
				{
					continue;
				}

				// Chips that start below the canvas are skipped. A chip that is only partly
				// visible is still drawn.
				if (chip.Rect.Top > canvas.Size.Height)
				{
					continue;
				}
				
				DrawChip (canvas, chip);						
			}

			// The fade goes from transparent to BackgroundColor over the bottom strip, so cut-off
			// chips blend into the background.
			if (_displayLimited && ContentLimitGradientHeight != null)
			{
				var fadeOverlayRect = new CrossRect (0, canvas.Size.Height - ContentLimitGradientHeight.Value,
					canvas.Size.Width, ContentLimitGradientHeight.Value);
						
				canvas.DrawRectangle (fadeOverlayRect, CrossPen.Clear,
					CrossBrush.CreateGradient (Color.Transparent, BackgroundColor, CrossGradientDirection.Vertical));
			}
		}

		/// <summary>
		/// The draw order matters. The background and icon come first, then the text, then the
		/// hover overlay, then the remove cross. With an icon the border is drawn last so that it
		/// frames the icon as well.
		/// </summary>
		private void DrawChip (ICrossCanvas canvas, RenderableChip chip)
		{
			var textExtent = chip.Rect.Shrink (ChipHorizontalPadding, 0);

			// We have an icon..
			if (chip.Icon != null)
			{
				// Background
				canvas.DrawRectangle(chip.Rect, CrossPen.Clear, chip.BackgroundBrush);

				// Icon
				var iconRect = new CrossRect (chip.Rect.Origin.Offset (chip.BorderPen.Width), new CrossSize (ChipIconSize));
				canvas.DrawRectangle(iconRect, CrossPen.Clear, chip.IconBackgroundBrush);
				canvas.DrawImage(chip.Icon, iconRect, CrossImageScaling.Stretch, 1);

				// Text
				textExtent = textExtent.Shrink (ChipIconSize, 0, 0, 0);
				
				// Border for entire chip
				canvas.DrawRectangle (chip.Rect, chip.BorderPen, CrossBrush.Clear);
			}
			else
			{
				// Background
				canvas.DrawRectangle (chip.Rect, chip.BorderPen, chip.BackgroundBrush);
			}

			// Text
			if (!string.IsNullOrEmpty (chip.Text))
			{
				if (chip.RemoveButtonRect != null)
				{
					// The text is clipped at the left edge of the remove button so it never runs
					// under the cross.
					textExtent =
						new CrossRect (textExtent.Left, textExtent.Top, chip.RemoveButtonRect.Value.Left - textExtent.Left,
							textExtent.Height);

					canvas.DrawText (chip.Text, textExtent,
						_font, chip.TextColor, verticalAlignment: CrossTextVerticalAlignment.Middle);
				}
				else
				{
					canvas.DrawText (chip.Text, textExtent,
						_font, chip.TextColor, verticalAlignment: CrossTextVerticalAlignment.Middle);
				}
			}

			if (chip.HasHoverState && _hoveredChip == chip)
			{
				// The overlay brush is created lazily and cached. A ChipHoverOverlayColor that
				// changes later is not picked up.
				var hoverOverlayBrush = _hoverOverlayBrush ?? (_hoverOverlayBrush =
					                        CrossBrush.CreateSolid(ChipHoverOverlayColor));
				canvas.DrawRectangle(chip.Rect, CrossPen.Clear, hoverOverlayBrush);
			}
			
			// Remove button
			if (chip.RemoveButtonRect != null)
			{
				DrawRemoveButton(canvas, chip);
			}
		}

		private void DrawRemoveButton (ICrossCanvas canvas, RenderableChip chip)
		{
			if (chip.RemoveButtonRect == null)
			{
				return;
			}

			var iconRect = chip.RemoveButtonRect.Value.Center.RectFromCenter (new CrossSize (ChipRemoveButtonIconSize));

			// Lower alpha when the remove button itself is hovered, so the cross looks lighter.
			var iconPen = CrossPen.Create (new Color(chip.TextColor, _hoveredChip == chip && _removeButtonHovered ? (byte) 128 : (byte) 200), 1);

			canvas.DrawLine (iconRect.TopLeft, iconRect.BottomRight, iconPen);
			canvas.DrawLine (iconRect.TopRight, iconRect.BottomLeft, iconPen);
		}

		#endregion

		#region Size & Rendering Calculations

		/// <summary>
		/// Lays out every chip row by row and returns the content size. The width is always the
		/// full suggested width, not the widest row. An unspecified width spec or no groups gives
		/// an empty size, so nothing is placed.
		/// </summary>
		private CrossSize CalculateChipRects (ICrossMeasuringCanvas measuringCanvas, CrossDimensionSpec widthSpec)
		{
			if (!_chipGroups.Any () || widthSpec.Unspecified)
			{
				return CrossSize.Empty;
			}

			var suggestedWidth = widthSpec.Dimension;

			var availableWidth = (suggestedWidth - PaddingLeft - PaddingRight);

			// Without any positive content width there is nothing to lay out.
			if (availableWidth <= 0)
			{
				return CrossSize.Empty;
			}

			// Layout our chips
			CalculateChipSizes (measuringCanvas, availableWidth);

			var currentY = PaddingTop;

			for (var groupIndex = 0; groupIndex < _chipGroups.Count; groupIndex++)
			{
				var chipGroup = _chipGroups[groupIndex];

				if (!chipGroup.Any())
				{
					continue;
				}

				var currentX = PaddingLeft;

				// Group spacing is keyed on the index, not on whether a group was placed before.
				// So an empty first group still makes the next group start lower.
				if (groupIndex > 0)
				{
					currentY += ChipGroupSpacing;
				}

				for (var chipIndex = 0; chipIndex < chipGroup.Count; chipIndex++)
				{
					var chip = chipGroup[chipIndex];

					// No size, no representation
					if (chip.Size == null || chip.Size.Value.IsEmpty)
					{
						// Chips with no size get an empty rect, so Draw skips them and hit tests
						// on them fail.
						chip.Rect = CrossRect.Empty;
						chip.RemoveButtonRect = null;
						continue;
					}

					var size = chip.Size.Value;

					// Wraps when the chip would pass the right edge of the content area
					// (PaddingLeft + availableWidth), unless the row is still empty. Example:
					// PaddingLeft 10, available 200, currentX 160, chip width 60 gives 220 > 210,
					// so the chip moves to a new row.
					if (currentX > PaddingLeft && currentX + size.Width > PaddingLeft + availableWidth)
					{
						// A row break advances by one chip height plus ChipSpacing. A group break
						// instead adds ChipHeight (after the group) plus ChipGroupSpacing.
						currentY += ChipHeight + ChipSpacing;
						currentX = PaddingLeft;
					}

					var origin = new CrossPoint (currentX, currentY);

					currentX += size.Width + ChipSpacing;

					chip.Rect = new CrossRect (origin, size);

					if (ChipsRemovable && !chip.NonRemovable)
					{
						chip.RemoveButtonRect = new CrossRect (chip.Rect.Right - ChipRemoveButtonWidth,
							chip.Rect.Top, ChipRemoveButtonWidth, chip.Rect.Height);
					}
					else
					{
						chip.RemoveButtonRect = null;
					}
				}

				currentY += ChipHeight;
			}

			// The height is the lowest chip bottom. DefaultIfEmpty makes this 0 when no chip was
			// placed, and then no bottom padding is added.
			var y = AllChips.Select (chip => chip.Rect.Bottom)
				.DefaultIfEmpty ()
				.Max ();

			if (y > 0)
			{
				y += PaddingBottom;
			}

			return new CrossSize (suggestedWidth, y);
		}

		private void CalculateChipSizes (ICrossMeasuringCanvas measuringCanvas, double availableWidth)
		{
			foreach (var chip in _chipGroups.SelectMany (chipGroup => chipGroup))
			{
				CalculateChipSize (measuringCanvas, chip, availableWidth);
			}			
		}

		/// <summary>
		/// Sizes are cached on the chip. They are remeasured only when there is no size yet, when
		/// the text was truncated last time, or when the cached width no longer fits. A width that
		/// grows therefore lets truncated text expand.
		/// </summary>
		private void CalculateChipSize (ICrossMeasuringCanvas measuringCanvas, RenderableChip chip, double availableWidth)
		{
			// Size already calculated without truncation and is already provided within reasonable bounds
			if (chip.Size != null && (!chip.Truncated && availableWidth >= chip.Size.Value.Width))
			{
				return;
			}
    
		    var iconWidth = chip.Icon != null ? ChipIconSize : 0;
			// Removable chips use one side padding plus the remove button width. Other chips use
			// padding on both sides. This must match the reserved space in CalculateChipRects and
			// DrawChip.
			var fixedSpace = ChipsRemovable && !chip.NonRemovable ? ChipHorizontalPadding + ChipRemoveButtonWidth : ChipHorizontalPadding * 2;
			var textWidth = availableWidth - fixedSpace - iconWidth;

			bool isTruncated = false;
			// Text is measured on one line, capped at the room left after fixedSpace and the
			// icon width.
			var measureText = string.IsNullOrEmpty (chip.Text) ? 0 : measuringCanvas.MeasureText (chip.Text, _font, textWidth,1, out isTruncated).Width;

			var calculatedWidth = iconWidth + measureText + fixedSpace;

			chip.Size = new CrossSize (calculatedWidth, ChipHeight);
			chip.Truncated = isTruncated;
		}

		#endregion


		#region Events & Interaction

		/// <summary>
		/// A hit on a chip runs the remove or tap command with the chip's view model and consumes
		/// the tap. A hit with no matching command runs nothing and does not fall through to
		/// TapCommand.
		/// </summary>
		public void OnTapped (CrossPoint location)
		{
		    if (ChipsTappable || ChipsRemovable)
		    {
		        var chipAndRemove = FindChipAtLocation (location);

		        if (chipAndRemove.Chip != null)
		        {
		            var command = chipAndRemove.Remove ? ChipRemovedCommand : ChipTappedCommand;
		            
                    command?.Execute (chipAndRemove.Chip.ViewModel);
		            return;
		        }
		    }
		    
		    // Fallback tap 		    
		    TapCommand?.Execute (null);
		}

		public void OnPointerEntered ()
		{
			
		}


		public void OnPointerExited()
		{
			if (_hoveredChip == null)
			{
				return;
			}

			_hoveredChip = null;
			
			InvalidateDrawing();
		}

		public void OnPointerMoved (CrossPoint location)
		{
			HoverChip (location);
		}

		public void OnPointerPressed (CrossPoint location)
		{
			HoverChip (location);		
		}

		public void OnPointerReleased (CrossPoint location)
		{
			// Nothing to see here	
		}

		/// <summary>
		/// Redraws only when the hovered chip or the remove-hover state changed, to avoid redundant
		/// invalidations.
		/// </summary>
		private void HoverChip (CrossPoint location)
		{
			if (!ChipsTappable && !ChipsRemovable)
			{
				return;
			}

			var chipAndRemove = FindChipAtLocation (location);

			if (_hoveredChip == chipAndRemove.Chip && _removeButtonHovered == chipAndRemove.Remove)
			{
				return;
			}

			_hoveredChip = chipAndRemove.Chip;
			_removeButtonHovered = chipAndRemove.Remove;

			InvalidateDrawing();	
		}

		private (RenderableChip Chip, bool Remove) FindChipAtLocation (CrossPoint location)
		{
    		// We're most likely to encounter the same chip being repeatedly under the pointer,
			// so as a means of optimization, we start with our last hovered chip and see if
			// still contains the location
			var chip = _hoveredChip != null && _hoveredChip.Rect.Contains (location) ? _hoveredChip : AllChips.FirstOrDefault (candidate => candidate.Rect.Contains(location));

			// If removal is possible and the current chip is removable, we check if the
			// location is in the button rect
			var remove = ChipsRemovable && chip != null && !chip.NonRemovable && chip.RemoveButtonRect != null &&
			             chip.RemoveButtonRect.Value.Contains (location);
    				
			return (chip, remove);
		}

		#endregion

		#region Inner Classes / Types

		/// <summary>
		///  Provides access to storing chips grouping them together.
		/// </summary>
		protected interface IRenderableChipGroup
		{
			void Add (object viewModel, Color backgroundColor, string text, Color textColor,
				Color? borderColor = null,
				double borderWidth = 0, ICrossImage icon = null, Color? iconBackgroundColor = null, bool hoverable = false, bool nonRemovable = false);
		}

		private class RenderableChipGroup : List<RenderableChip>, IRenderableChipGroup
		{
			public void Add (object viewModel, Color backgroundColor, string text, Color textColor, Color? borderColor = null,
				double borderWidth = 0, ICrossImage icon = null, Color? iconBackgroundColor = null, bool hoverable = false, bool nonRemovable = false)
			{
				base.Add(new RenderableChip (viewModel, backgroundColor, text, textColor, borderColor, borderWidth, icon, iconBackgroundColor, hoverable, nonRemovable));
			}
		}

		private class RenderableChip
		{
			public object ViewModel { get; }

			public CrossBrush BackgroundBrush { get; }

			public CrossPen BorderPen { get; }

			public string Text { get; }

			public Color TextColor { get; }

			public ICrossImage Icon { get; }

			public CrossBrush IconBackgroundBrush { get; }

			public bool HasHoverState { get; }
			
			public CrossSize? Size { get; set; }

			public CrossRect Rect { get; set; }

			public bool NonRemovable { get; }

			public CrossRect? RemoveButtonRect { get; set; }

			public bool Truncated { get; set; }

			public RenderableChip (object viewModel, Color backgroundColor, string text, Color textColor,
				Color? borderColor, double borderWidth, ICrossImage icon, Color? iconBackgroundColor, bool hasHoverState, bool nonRemovable)
			{
				ViewModel = viewModel;

				Text = text;
				Icon = icon;
				
				BackgroundBrush = CrossBrush.CreateSolid (backgroundColor);
				TextColor = textColor;
				IconBackgroundBrush = icon != null && iconBackgroundColor != null ? CrossBrush.CreateSolid (iconBackgroundColor.Value) : CrossBrush.Clear;
				BorderPen = borderColor != null ? CrossPen.Create (borderColor.Value, borderWidth) : CrossPen.Clear;

				HasHoverState = hasHoverState;
				NonRemovable = nonRemovable;

			}
		}

		#endregion

		/// <summary>
		/// Null means no height cap, even when ContentHeightLimited is set.
		/// </summary>
		protected virtual double? ContentLimitHeight => null;

		/// <summary>
		/// Null means no fade is drawn when content is cut off.
		/// </summary>
		protected virtual double? ContentLimitGradientHeight => null;
	}
}
