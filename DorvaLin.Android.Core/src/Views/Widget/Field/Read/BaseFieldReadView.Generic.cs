/*
 * Builds an Android ViewGroup that shows one field read-only: an optional title, one or more value
 * presenter views inflated from a subclass layout, and an optional icon and colour view placed to
 * the left of the main value. The constructor inflates the title and presenters. SetBindings then
 * wires an MvvmCross binding set through a fixed sequence of hooks, and their Icon and ValueColor
 * setters create the icon and colour views the first time a value arrives. OnMeasure stacks the
 * visible children top to bottom and stores each child's bounds in a Rect. OnLayout only replays
 * those stored Rects, so it relies on a preceding measure pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
  /// <summary>
  /// Subclasses supply the value presenter layout, the value and accessibility bindings, and
  /// optional overrides of the layout flags and the colouring mode.
  /// </summary>
  public abstract class BaseFieldReadView<TViewModelType> : BaseFieldReadView, IBindingOwnerWidgetView
    where TViewModelType : IFieldViewModel
  {
    /// <summary>
    /// Null when TitleDisabled is true or when the inflated title layout's root is not a TextView.
    /// Every title step in binding, measuring and layout checks for that.
    /// </summary>
    private TextView _titleView;

    /// <summary>
    /// Taken out of an inline presenter layout by id. It is measured to the left of the main value
    /// and pushes the value right, and it is kept out of _valuePresenterViews.
    /// </summary>
    private View _mainValuePresenterDecorationView;

    /// <summary>
    /// The presenter that gets the icon, decoration and colour placement. OnMeasure picks it out by
    /// reference, not by index.
    /// </summary>
    private View _mainValuePresenterView;

    /// <summary>
    /// Stays null until Icon is first set to a non-null image.
    /// </summary>
    private ImageView _iconView;

    /// <summary>
    /// Stays null until ValueColor is first set to a value.
    /// </summary>
    private View _colorView;

    /// <summary>
    /// Refilled on each OnMeasure and read back in OnLayout.
    /// </summary>
    private Rect _titleRect;

    /// <summary>
    /// Only allocated when a decoration child is found.
    /// </summary>
    private Rect _mainValuePresenterDecorationRect;

    private Rect _iconRect;

    private Rect _colorRect;

    /// <summary>
    /// Paired with _valuePresenterRects by index: rect i holds the bounds of view i. Both are sized
    /// together in SetupValuePresenterViews.
    /// </summary>
    private IReadOnlyList<View> _valuePresenterViews = Array.Empty<View>();

    private Rect[] _valuePresenterRects = Array.Empty<Rect>();

    private ICrossImage _icon;

    /// <summary>
    /// A null colour shows as transparent and gives the value the default text colour.
    /// </summary>
    private Color? _valueColor;

    /// <summary>
    /// Padding around the value inside a Background colour block. It stays None until
    /// UpdateValueColor runs with Background colouring.
    /// </summary>
    private Insets _colorInsets = Insets.None;

    /// <summary>
    /// SetupViews reads the virtual layout properties here, in the base constructor. Overrides must
    /// therefore not depend on state assigned in a subclass constructor body.
    /// </summary>
    protected BaseFieldReadView(Context context) : base(context)
    {
      SetupViews();
    }

    /// <summary>
    /// Call this after construction. Applying the set pushes the current view model values, which
    /// can fire the Icon and ValueColor setters and create those views.
    /// </summary>
    public void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
      MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set = this.CreateBindingSet<BaseFieldReadView, TViewModelType>();
      FillBindingSet(set);
      set.Apply();
    }

    /// <summary>
    /// The hooks run in this fixed order. The two accessibility bindings are added last.
    /// </summary>
    private void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set)
    {
      ValueBinding(set);
      CaptionBinding(set);
      VisibilityBinding(set);
      AdditionalBindings(set);
      AccessibilityBinding(set);
    }

    private void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set)
    {
      // When TitleDisabled is true there is no title view, so caption binding is skipped entirely.
      if (_titleView is null)
      {
        return;
      }
      set.Bind(_titleView).For(view => view.Text).To((TViewModelType vm) => vm.Title).OneWay();
      // The expression casts to ICaptionedWidgetViewModel to reach IsCaptionVisible, which the
      // generic constraint alone does not provide.
      set.Bind(_titleView).For(view => view.Visibility).To((TViewModelType vm) => ((ICaptionedWidgetViewModel)vm).IsCaptionVisible).WithConversion("Visibility").OneWay();
    }

    private void VisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set)
    {
      // Binds the whole widget's visibility, so a hidden view model hides title, icon and value
      // together.
      set.Bind(this).For(view => view.Visibility).To((TViewModelType vm) => ((IViewModelWithVisibility)vm).Visibility).WithConversion("Visibility").OneWay();
    }

    protected abstract void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set);

    /// <summary>
    /// The default binds Icon, and binds ValueColor only when colouring is enabled. That way a
    /// widget with ValueColoring None never creates a colour view. Overrides that keep the icon
    /// must call the base.
    /// </summary>
    protected virtual void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set)
    {
      set.Bind(this).For(view => view.Icon).To((TViewModelType vm) => vm.Icon).OneWay();

      if (ValueColoring != FieldValueColoring.None)
      {
        set.Bind(this).For(view => view.ValueColor).To((TViewModelType vm) => vm.ValueColor).OneWay();
      }
    }

    private void AccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set)
    {
      if (_titleView is not null)
      {
        // Passes "_label" as the parameter of the StringSuffix converter when deriving the title's
        // ContentDescription from AccessibilityId.
        set.Bind(_titleView).For("ContentDescription").To((TViewModelType vm) => vm.AccessibilityId).WithConversion("StringSuffix", "_label").OneWay();
      }
      ValueAccessibilityBinding(set);
    }

    protected abstract void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, TViewModelType> set);

    /// <summary>
    /// Gets a boolean value that represents whether a widget needs to create an extra title text view or not.
    /// Subclasses should override this property to return 'false' if their value presenters contain target captions inside themselves.
    /// </summary>
    protected virtual bool TitleDisabled => false;

    /// <summary>
    /// Gets a boolean value indicating whether a value presenter will be forced to stretch horizontally to the widget's maximum width or not.
    /// Subclasses should override this property to return 'true' if they want their value presenters to be stretched.
    /// </summary>
    protected virtual bool ValuePresenterHorizontalStretched => false;

    /// <summary>
    /// Gets a boolean value indicating whether a widget's value presenter will be represented inline with a widget's other views or not.
    /// Subclasses should override this property to return 'true' if they want their value presenters to be inline-type.
    /// </summary>
    protected virtual bool ValuePresenterInline => false;

    /// <summary>
    /// Gets a value of layout identifier created from the corresponding resource layout of a widget's inline value presenter.
    /// The corresponding resource layout must contain an internally laid out main child which will be treated as a widget's main value presenter
    /// being probably decorated with an additional decoration child.
    /// </summary>
    protected virtual int? ValuePresenterMainValueChildViewId => null;

    /// <summary>
    /// Gets a value of layout identifier created from the corresponding resource layout of a widget's inline value presenter.
    /// The corresponding resource layout may contain an internally laid out decoration child which will decorate a widget's main value presenter from above.
    /// The corresponding main value child resource layout identifier must be present to have a widget's value presenter being decorated.
    /// </summary>
    protected virtual int? ValuePresenterMainValueDecorationChildViewId => null;

    /// <summary>
    /// Gets a resource identifier of value presenter layout.
    /// </summary>
    protected abstract int ValuePresenterLayoutId { get; }

    /// <summary>
    /// Gets a vertical offset between the top edge of a widget's icon and the top edge of a widget's main value presenter text.
    /// Subclasses may override this property to modify their value.
    /// </summary>
    protected virtual int IconVerticalOffset => 2;

    /// <summary>
    /// The title is inflated first, so it is the first child.
    /// </summary>
    private void SetupViews()
    {
      if (!TitleDisabled)
      {
        SetupTitleView();
      }
      SetupValuePresenterViews();
    }

    private void SetupTitleView()
    {
      // Inflating with this as parent but attachToRoot false gives the view layout params for this
      // ViewGroup without adding it. The explicit AddView then attaches it.
      _titleView = LayoutInflater.From(Context)?.Inflate(Resource.Layout.Widget_Field_Title, this, false) as TextView;
      _titleRect = new Rect();
      if (_titleView is not null)
      {
        AddView(_titleView);
      }
    }

    private void SetupValuePresenterViews()
    {
      // attachToRoot is false here too. In inline mode the inflated root is only a temporary
      // container whose children are moved out.
      var valuePresenterView = LayoutInflater.From(Context)?.Inflate(ValuePresenterLayoutId, this, false);
      if (valuePresenterView is null)
      {
        return;
      }
      ViewGroup valuePresenterViewGroup;
      // Re-parents a child from the inflated group into this widget and keeps its layout params,
      // so the margins read from the layout survive. Android rejects adding a view that still has
      // a parent, so it must be removed first.
      void MoveView(View view)
      {
        var layoutParams = view.LayoutParameters;
        valuePresenterViewGroup.RemoveViewInLayout(view);
        AddView(view, layoutParams);
      }
      // Inline mode applies only when the layout root is a ViewGroup. Otherwise the root itself
      // becomes the single, main presenter.
      if (ValuePresenterInline && (valuePresenterViewGroup = valuePresenterView as ViewGroup) is not null)
      {
        var mainValuePresenterChildViewId = ValuePresenterMainValueChildViewId;
        var mainValuePresenterDecorationChildViewId = ValuePresenterMainValueDecorationChildViewId;
        _mainValuePresenterDecorationView = null;
        var valuePresenterViews = new List<View>();
        // Children are only collected here and moved after the loop, because removing them during
        // iteration would shift the indices being read.
        for (var i = 0; i < valuePresenterViewGroup.ChildCount; ++i)
        {
          var valuePresenterViewGroupChildView = valuePresenterViewGroup.GetChildAt(i);
          if (valuePresenterViewGroupChildView is null)
          {
            continue;
          }
          // The decoration id is checked first, so a child matching both ids becomes the
          // decoration and no main presenter is set.
          if (mainValuePresenterDecorationChildViewId.HasValue && valuePresenterViewGroupChildView.Id == mainValuePresenterDecorationChildViewId.Value)
          {
            _mainValuePresenterDecorationView = valuePresenterViewGroupChildView;
            _mainValuePresenterDecorationRect = new Rect();
            continue;
          }
          if (mainValuePresenterChildViewId.HasValue && valuePresenterViewGroupChildView.Id == mainValuePresenterChildViewId.Value)
          {
            _mainValuePresenterView = valuePresenterViewGroupChildView;
          }
          // The main child is kept in the list too, so list order is the layout's child order,
          // which is also the vertical stacking order in OnMeasure.
          valuePresenterViews.Add(valuePresenterViewGroupChildView);
        }
        _valuePresenterViews = valuePresenterViews;
        foreach (var _valuePresenterView in _valuePresenterViews)
        {
          MoveView(_valuePresenterView);
        }
        // The decoration is added after the presenters, which places it later in the child drawing
        // order.
        if (_mainValuePresenterDecorationView is not null)
        {
          MoveView(_mainValuePresenterDecorationView);
        }
      }
      else
      {
        _valuePresenterViews = new[] { valuePresenterView };
        _mainValuePresenterView = valuePresenterView;
        AddView(valuePresenterView);
      }
      // One empty Rect per presenter, so OnMeasure can fill them without allocating.
      _valuePresenterRects = new Rect[_valuePresenterViews.Count];
      for (var i = 0; i < _valuePresenterViews.Count; ++i)
      {
        _valuePresenterRects[i] = new Rect();
      }
    }

    /// <summary>
    /// Idempotent. The icon view and its Rect are created together, which lets OnLayout use
    /// _iconRect whenever _iconView exists.
    /// </summary>
    private void SetupIconView()
    {
      if (_iconView is not null)
      {
        return;
      }
      _iconRect = new Rect();
      _iconView = new ImageView(Context);
      AddView(_iconView);
    }

    private void SetupColorView()
    {
      if (_colorView is not null)
      {
        return;
      }
      _colorRect = new Rect();
      _colorView = new ImageView(Context);
      // Inserted at index 0 so it is drawn beneath every other child and acts as a backdrop or bar
      // behind the value.
      AddView(_colorView, 0);
    }

    protected bool TryGetValuePresenterView<TView>(out TView valuePresenterView) where TView : View
    {
      // Returns the first presenter of the requested type in stacking order. If none matches, the
      // out value is null and the result is false.
      valuePresenterView = _valuePresenterViews.OfType<TView>().FirstOrDefault();
      return valuePresenterView is not null;
    }

    protected override bool CheckLayoutParams(ViewGroup.LayoutParams layoutParams)
    {
      // Only MarginLayoutParams are accepted, because the measure code reads the top, bottom, left
      // and right margins of presenters and the decoration.
      return layoutParams is ViewGroup.MarginLayoutParams;
    }

    protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
    {
      return new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
    {
      return new ViewGroup.MarginLayoutParams(Context, attrs);
    }

    protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams layoutParams)
    {
      return new ViewGroup.MarginLayoutParams(layoutParams);
    }

    /// <summary>
    /// Previous bounds are cleared first, so a child that is Gone in this pass keeps an empty Rect
    /// and is laid out at zero size.
    /// </summary>
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      _titleRect?.SetEmpty();
      _iconRect?.SetEmpty();
      _colorRect?.SetEmpty();
      _mainValuePresenterDecorationRect?.SetEmpty();
      foreach (var valuePresenterRect in _valuePresenterRects)
      {
        valuePresenterRect.SetEmpty();
      }
      var widthMeasureMode = MeasureSpec.GetMode(widthMeasureSpec);
      // With an unspecified width there is no width to wrap against, so the widget reports zero by
      // zero and measures no children.
      if (widthMeasureMode == MeasureSpecMode.Unspecified)
      {
        SetMeasuredDimension(0, 0);
        return;
      }
      var currentTop = 0;
      var maximumWidth = MeasureSpec.GetSize(widthMeasureSpec);
      if (_titleView is not null && _titleRect is not null && _titleView.Visibility != ViewStates.Gone)
      {
        // The title may be narrower than the widget. Its height uses the parent's spec unchanged.
        _titleView.Measure(MeasureSpec.MakeMeasureSpec(maximumWidth, MeasureSpecMode.AtMost), heightMeasureSpec);
        _titleRect.Set(0, 0, _titleView.MeasuredWidth, _titleView.MeasuredHeight);
        currentTop = _titleRect.Bottom;
      }
      // Each presenter starts at the bottom of the previous visible one. Gone presenters take no
      // space.
      for (var i = 0; i < Math.Min(_valuePresenterViews.Count, _valuePresenterRects.Length); ++i)
      {
        var valuePresenterView = _valuePresenterViews[i];
        if (valuePresenterView.Visibility != ViewStates.Gone)
        {
          currentTop = ReferenceEquals(valuePresenterView, _mainValuePresenterView) ? MeasureMainValuePresenter(i, currentTop, maximumWidth) : MeasureValuePresenter(i, currentTop, maximumWidth);
        }
      }
      var desiredHeight = currentTop;
      // Adds item spacing below the last child. For example, a 40 px title plus a 60 px presenter
      // with no margins, and spacing converting to 8 px, gives a height of 108.
      desiredHeight += Context.ConvertPointsToPixels(Dimensions.SpaceBetweenItems);
      SetMeasuredDimension(maximumWidth, desiredHeight);
    }

    /// <summary> Action calculated only for _mainValuePresenterView </summary>
    private int MeasureMainValuePresenter(int index, int top, int availableWidth)
    {
      // Accumulates left, top, right and bottom insets from the icon, decoration and colour view,
      // then measures the value in the width that remains.
      var valuePresenterView = _valuePresenterViews[index];
      var currentTop = top;
      // Left, top, right, bottom insets
      var insets = (0, 0, 0, 0);
      // The icon is a fixed square. It shifts the value right by its size plus 8 points, and its
      // top sits 7 + IconVerticalOffset points below the row top, which is 9 points by default.
      if (_iconView is { Visibility: ViewStates.Visible } && _iconRect is not null)
      {
        var size = Context.ConvertPointsToPixels(Dimensions.FieldIconSize);
        _iconView.Measure(MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly));
        insets.Item1 = size + Context.ConvertPointsToPixels(8);
        var iconTop = currentTop + Context.ConvertPointsToPixels(7 + IconVerticalOffset);
        _iconRect.Set(0, iconTop, size, iconTop + size);
      }
      if (_mainValuePresenterDecorationView is not null && _mainValuePresenterDecorationRect is not null)
      {
        // The decoration may use the full width and any height. It then sits after the icon inset,
        // and the left inset advances past its width.
        _mainValuePresenterDecorationView.Measure(MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
        var mainValuePresenterDecorationLayoutParams = _mainValuePresenterDecorationView.LayoutParameters as ViewGroup.MarginLayoutParams;
        var left = insets.Item1 + mainValuePresenterDecorationLayoutParams?.LeftMargin ?? 0;
        var decorationTop = currentTop + mainValuePresenterDecorationLayoutParams?.TopMargin ?? 0;
        var measuredWidth = _mainValuePresenterDecorationView.MeasuredWidth;
        _mainValuePresenterDecorationRect.Set(left, decorationTop, left + measuredWidth, decorationTop + _mainValuePresenterDecorationView.MeasuredHeight);
        insets.Item1 += measuredWidth + mainValuePresenterDecorationLayoutParams?.RightMargin ?? 0;
      }
      if (_colorView is not null && _colorRect is not null)
      {
        switch (ValueColoring)
        {
          // Background mode pushes the row down 1 point, moving the icon too to keep them aligned.
          // The colour Rect starts with zero size at the left inset, and the colour padding is
          // added to all four insets.
          case FieldValueColoring.Background:
            var offset = Context.ConvertPointsToPixels(1);
            currentTop += offset;
            _iconRect?.Offset(0, offset);
            _colorRect.Set(insets.Item1, currentTop, insets.Item1, currentTop);
            insets.Item1 += _colorInsets.Left;
            insets.Item2 += _colorInsets.Top;
            insets.Item3 += _colorInsets.Right;
            insets.Item4 += _colorInsets.Bottom;
            break;
          case FieldValueColoring.Bar:
            // Bar mode reserves a bar of width s plus spacing o before the value. For a TextView,
            // the bar top drops by half its top padding.
            var s = Context.ConvertPointsToPixels(Dimensions.FieldWidgetColoredBarWidth);
            var o = Context.ConvertPointsToPixels(Dimensions.FieldWidgetColoredBarSpacing);
            var offsetY = valuePresenterView is TextView valuePresenterTextView ? valuePresenterView.PaddingTop / 2 : 0;
            _colorRect.Set(insets.Item1, currentTop + offsetY, insets.Item1 + s, currentTop + offsetY);
            insets.Item1 += s + o;
            break;
        }
      }
      // For example, with a 400 px width, a 32 px left inset and a 12 px right inset, the value
      // gets 356 px.
      var currentAvailableWidth = availableWidth - insets.Item1 - insets.Item3/* Right inset. */;
      valuePresenterView.Measure(ValuePresenterHorizontalStretched ? MeasureSpec.MakeMeasureSpec(currentAvailableWidth, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec(currentAvailableWidth, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
      currentTop += (valuePresenterView.LayoutParameters as ViewGroup.MarginLayoutParams)?.TopMargin ?? 0;
      currentTop += insets.Item2/* Top inset. */;
      // The value's top already includes its top margin and the top inset.
      _valuePresenterRects[index].Set(insets.Item1, currentTop, insets.Item1 + valuePresenterView.MeasuredWidth, currentTop + valuePresenterView.MeasuredHeight);
      if (_colorView is not null && _colorRect is not null)
      {
        // Now that the value size is known, the colour Rect started above is stretched to cover
        // it.
        var valuePresenterHorizontalMeasuredBounds = _valuePresenterRects[index];
        switch (ValueColoring)
        {
          case FieldValueColoring.Background:
            // Value width with right inset.
            var right = valuePresenterHorizontalMeasuredBounds.Width() > 0 ? valuePresenterHorizontalMeasuredBounds.Right + _colorInsets.Right : _colorRect.Left;
            _colorRect.Set(_colorRect.Left, _colorRect.Top, right, valuePresenterHorizontalMeasuredBounds.Bottom + _colorInsets.Bottom);
            break;
          case FieldValueColoring.Bar:
            // The bar keeps its width and runs down to the value's bottom edge.
            _colorRect.Set(_colorRect.Left, _colorRect.Top, _colorRect.Right, valuePresenterHorizontalMeasuredBounds.Bottom);
            break;
        }
      }
      // Returns the next free y: value bottom, plus bottom inset, plus bottom margin.
      return (currentTop + valuePresenterView.MeasuredHeight + insets.Item4/* Bottom inset. */)
        + (valuePresenterView.LayoutParameters as ViewGroup.MarginLayoutParams)?.BottomMargin ?? 0;
    }

    /// <summary>
    /// Secondary presenters take the full width at x=0, with no icon, decoration or colour insets.
    /// </summary>
    private int MeasureValuePresenter(int index, int top, int availableWidth)
    {
      var valuePresenterView = _valuePresenterViews[index];
      var currentTop = top;
      var currentAvailableWidth = availableWidth;
      valuePresenterView.Measure(ValuePresenterHorizontalStretched ? MeasureSpec.MakeMeasureSpec(currentAvailableWidth, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec(currentAvailableWidth, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
      currentTop += (valuePresenterView.LayoutParameters as ViewGroup.MarginLayoutParams)?.TopMargin ?? 0;
      _valuePresenterRects[index].Set(0, top, valuePresenterView.MeasuredWidth, top + valuePresenterView.MeasuredHeight);
      return (currentTop + valuePresenterView.MeasuredHeight) + (valuePresenterView.LayoutParameters as ViewGroup.MarginLayoutParams)?.BottomMargin ?? 0;
    }

    /// <summary>
    /// The l, t, r and b arguments are not used. Children are placed at the Rects computed by the
    /// last OnMeasure, in this widget's own coordinates.
    /// </summary>
    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
      _titleView?.Layout(_titleRect.Left, _titleRect.Top, _titleRect.Right, _titleRect.Bottom);
      _iconView?.Layout(_iconRect.Left, _iconRect.Top, _iconRect.Right, _iconRect.Bottom);
      _colorView?.Layout(_colorRect.Left, _colorRect.Top, _colorRect.Right, _colorRect.Bottom);
      _mainValuePresenterDecorationView?.Layout(_mainValuePresenterDecorationRect.Left, _mainValuePresenterDecorationRect.Top, _mainValuePresenterDecorationRect.Right, _mainValuePresenterDecorationRect.Bottom);
      for (var i = 0; i < Math.Min(_valuePresenterViews.Count, _valuePresenterRects.Length); ++i)
      {
        var valuePresenterRect = _valuePresenterRects[i];
        _valuePresenterViews[i].Layout(valuePresenterRect.Left, valuePresenterRect.Top, valuePresenterRect.Right, valuePresenterRect.Bottom);
      }
    }

    public ICrossImage Icon
    {
      get => _icon;
      // Each assignment, including one from a binding, updates the icon view right away.
      set { _icon = value; UpdateIcon(); }
    }

    private void UpdateIcon()
    {
      // No view is created just to show nothing. Once the view exists, a null icon hides it.
      if (Icon is null && _iconView is null)
      {
        return;
      }
      SetupIconView();
      if (Icon is null)
      {
        _iconView.SetImageDrawable(null);
        // Gone rather than Invisible, so MeasureMainValuePresenter, which checks for Visible,
        // drops the icon and its left inset on the next pass.
        _iconView.Visibility = ViewStates.Gone;
      }
      else
      {
        _icon.SetToImageView(_iconView);
        _iconView.Visibility = ViewStates.Visible;
      }
    }

    public Color? ValueColor
    {
      get => _valueColor;
      set { _valueColor = value; UpdateValueColor(); }
    }

    /// <summary>
    /// Subclasses choose Background or Bar. None also prevents the ValueColor binding in
    /// AdditionalBindings.
    /// </summary>
    protected virtual FieldValueColoring ValueColoring => FieldValueColoring.None;

    private void UpdateValueColor()
    {
      // Same lazy pattern as the icon. After the view exists, a null colour paints it transparent
      // instead of removing it.
      if (!ValueColor.HasValue && _colorView is null)
      {
        return;
      }
      SetupColorView();
      _colorView.SetBackgroundColor(ValueColor.HasValue ? ValueColor.Value.ToAndroidColor() : global::Android.Graphics.Color.Transparent);
      // Only Background mode recolours the value text and pads it inside the colour block. Bar
      // mode leaves both unchanged.
      if (ValueColoring == FieldValueColoring.Background)
      {
        UpdateValueForegroundColor();
        // Color insets configuration
        var h = Context.ConvertPointsToPixels(Dimensions.FieldWidgetColoredBackgroundValueHorizontalPadding);
        // The horizontal padding is applied on both sides, with no top padding and 4 points at the
        // bottom. The new insets take effect on the next measure pass.
        _colorInsets = Insets.Of(h, 0, h, Context.ConvertPointsToPixels(4));
      }
    }

    private void UpdateValueForegroundColor()
    {
      // With no colour, the value text falls back to the standard field value text colour.
      if (!ValueColor.HasValue)
      {
        SetValueForegroundColor(Colors.FieldWidgetValueText.ToAndroidColor());
        return;
      }
      var valueColor = ValueColor.Value;
      // Picks the dark or the light text colour for the background, based on a contrast threshold
      // against the value colour.
      SetValueForegroundColor(valueColor.SelectForegroundColorConsideringThresholdContrast(Colors.FieldWidgetColoredBackgroundTextThreshold, Colors.FieldWidgetColoredBackgroundTextDark, Colors.FieldWidgetColoredBackgroundTextLight).ToAndroidColor());
    }

    /// <summary>
    /// The default does nothing. Subclasses override it to apply the colour to their own text
    /// views.
    /// </summary>
    protected virtual void SetValueForegroundColor(global::Android.Graphics.Color foregroundColor)
    {
    }
  }
}
