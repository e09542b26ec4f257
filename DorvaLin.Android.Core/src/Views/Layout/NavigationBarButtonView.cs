/*
 * Shows one navigation bar command as a TextView with a caption, an icon, or both, driven by
 * MvvmCross bindings to a command item. SetBindings creates the binding context and wires click,
 * enabled state, visibility, tint color, icon and accessibility text, then lays out and colors the
 * button. The item's ButtonStyle decides whether a caption, an icon or both are shown. The icon
 * drawable is loaded asynchronously and attached on the main thread. Enabled and pressed states
 * are shown by lowering the alpha of the tint color applied to the text and the drawable, and a
 * touch-down sets the pressed state.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Executable;
using Rect = Android.Graphics.Rect;
using AndroidColor = Android.Graphics.Color;
using System;
using System.Threading.Tasks;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Layout.NavigationBar;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Base.Resource;
using VelreRa.Extensions;

namespace DorvaLin.Android.Core.Views.Layout;

[Register("dorvaLin.android.core.views.layout.NavigationBarButtonView")]
public sealed class NavigationBarButtonView : TextView, IBindingOwnerView
{
    private Color? _iconTintColor;
    private ICrossImage _icon;
    private Drawable _drawable;
    private bool _pressed;
    private bool _enabled;

    /// <summary>
    /// Alpha values out of 255 for the pressed and disabled variants of the tint color; an opaque
    /// normal color becomes about half transparent when pressed.
    /// </summary>
    private const int ALPHA_PRESSED = 127;
    private const int ALPHA_DISABLED = 100;

    public IMvxBindingContext BindingContext { get; set; }

    /// <summary>
    /// Reads and writes through the binding context, so SetBindings must have run first; a context
    /// that is not an ICommandItem reads back as null.
    /// </summary>
    public new ICommandItem DataContext
    {
        get { return ((IMvxDataConsumer)BindingContext).DataContext as ICommandItem; }
        set { ((IMvxDataConsumer)BindingContext).DataContext = value; }
    }

    public Color? IconTintColor
    {
        get { return _iconTintColor; }
        set
        {
            _iconTintColor = value;
            // Only recomputes the derived colors; they reach the text and drawable on the next
            // UpdateButtonColor call.
            UpdateColors();
        }
    }

    public ICrossImage Icon
    {
        get { return _icon; }
        set
        {
            // Setting the same instance again skips the relayout and the drawable reload.
            if(ReferenceEquals(_icon, value))
                return;

            _icon = value;

            // Relayout reads DataContext.Style, so the binding context must already hold an item.
            UpdateLayout();
        }
    }

    private AndroidColor _normalColor;
    private AndroidColor _pressedColor;
    private AndroidColor _disabledColor;

    public bool Pressed
    {
        get { return _pressed; }
        set
        {
            _pressed = value;
            UpdateButtonColor();
        }
    }

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            UpdateButtonColor();
        }
    }

    public NavigationBarButtonView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
    }

    /// <summary>
    /// Icon, Enabled, Pressed and touch handling all depend on the binding context created here, so
    /// this must run before the view is used.
    /// </summary>
    public void SetBindings(ICommandItem dataContext)
    {
        // create binding context
        this.BindingContext = new MvxBindingContext(dataContext);

        // setup bindings
        var set = this.CreateBindingSet<NavigationBarButtonView, IToolbarCommandItem>();

        // Click is bound one way to the item's command, so tapping the view runs ExecuteCommand.
        set
            .Bind(this)
            .For("Click")
            .To(item => item.ExecuteCommand)
            .OneWay();

        set
            .Bind(this)
            .For(view => view.Enabled)
            .To(item => item.Enabled)
            .OneWay();

        // The item's value passes through the value converter named "Visibility" before it is set
        // as the view state.
        set
            .Bind(this)
            .For(view => view.Visibility)
            .To(item => item.Visibility)
            .WithConversion("Visibility", null);

        set
            .Bind(this)
            .For(view => view.IconTintColor)
            .To(item => item.IconTintColor)
            .OneWay();

        set
            .Bind(this)
            .For(view => view.Icon)
            .To(item => item.Icon)
            .OneWay();

        set.Apply();

        // Both checks run independently; an item matching both types gets both ContentDescription
        // bindings.
        if(dataContext is WidgetViewModel)
        {
            this.CreateBinding()
                .For("ContentDescription")
                .To<WidgetViewModel>(vm => vm.AccessibilityId)
                .OneWay()
                .Apply();
        }

        if(dataContext is NavigationBarButton)
        {
            this.CreateBinding()
                .For("ContentDescription")
                .To<NavigationBarButton>(vm => vm.AccessibilityId)
                .OneWay()
                .Apply();
        }

        // Runs once after Apply so the caption, icon and colors reflect the item even if no bound
        // value changes later.
        UpdateLayout();
        UpdateButtonColor();
    }

    private void UpdateColors()
    {
        // Falls back to the resource color when no tint is set; pressed and disabled copy this
        // color and replace only its alpha, so an opaque color becomes alpha 127 when pressed and
        // 100 when disabled.
        _normalColor = IconTintColor?.ToAndroidColor()
                       ?? new AndroidColor(ContextCompat.GetColor(Context, Resource.Color.NavigationBarButtonIconTintColor));

        _pressedColor = new AndroidColor(_normalColor)
        {
            A = ALPHA_PRESSED
        };

        _disabledColor = new AndroidColor(_normalColor)
        {
            A = ALPHA_DISABLED
        };
    }

    private void UpdateLayout()
    {
        // Spacing is given in density-independent units and scaled to pixels; with a density of
        // 2.0 and a padding of 4 it is 8 pixels.
        if(DataContext.Style == ButtonStyle.ICON_AND_CAPTION)
            CompoundDrawablePadding = (int)(Context.Resources.DisplayMetrics.Density * Dimensions.NavigationBarIconCaptionPadding);
        else
            CompoundDrawablePadding = 0;

        // set a caption if present
        if(DataContext.Style is ButtonStyle.CAPTION or ButtonStyle.ICON_AND_CAPTION)
        {
            Text = DataContext.Caption;
        }

        // set an icon drawable
        if(DataContext.Style is ButtonStyle.ICON or ButtonStyle.ICON_AND_CAPTION)
        {
            // Not awaited: the drawable arrives later and is applied by UpdateDrawableAsync on the
            // main thread.
            UpdateDrawableAsync().Forget();
        }
    }

    private async Task UpdateDrawableAsync()
    {
        // Icon must be non-null here; the load can finish off the main thread, so the view is only
        // touched inside the dispatched action.
        var drawable = await Icon.GetDrawableAsync();

        this._drawable = drawable;

        MainThreadDispatcher.InvokeStatic(() =>
        {
            if(_drawable != null)
            {
                // Mutate gives this view its own drawable state, so the tint and alpha set here do
                // not change other users of the same drawable.
                _drawable = _drawable.Mutate();

                DrawableCompat.SetTint(_drawable, _normalColor);
            }

            UpdateButtonColor();

            // The icon sits left of the caption at its intrinsic size; a null drawable removes any
            // previous icon.
            this.SetCompoundDrawablesWithIntrinsicBounds(_drawable, null, null, null);
        });
    }

    /// <summary>
    /// Disabled wins over pressed; the drawable keeps its normal tint and only takes the chosen
    /// alpha, while the text gets the full chosen color.
    /// </summary>
    private void UpdateButtonColor()
    {
        var tintColor = _normalColor;

        if(!Enabled)
            tintColor = _disabledColor;
        else if(Pressed)
            tintColor = _pressedColor;

        _drawable?.SetAlpha(tintColor.A);

        SetTextColor(tintColor);
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        var action = e.ActionMasked;
        switch (action)
        {
            case MotionEventActions.Down:
                // The pressed alpha stays until Up clears it.
                Pressed = true;
                // As the toolbar's buttons: the field in edit ends its editing, so a command (the
                // overflow menu's Save) gets its value.
                this.ClearKeyboardFocusOnWindowFromView();

                // Without bindings the touch is consumed here, so base handling, and with it the
                // click, never runs.
                if (BindingContext == null)
                {
                    return true;
                }
                break;

            case MotionEventActions.Up:
                Pressed = false;
                break;
        }

        return base.OnTouchEvent(e);
    }
}
