/*
 * Shows a free/busy state as the view's background colour. Setting State repaints at once: Busy
 * and Free each get their own theme colour from the shared colour resources, and any other value
 * makes the view transparent. Until State is first assigned, the view keeps whatever background it
 * was inflated with. The registered Java name and the standard set of Android constructors let the
 * view be declared in XML layouts.
 */
namespace DorvaLin.Android.Core.Views.Widget.Permissions;

using System;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using global::Android.Runtime;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Util;
using global::Android.Views;
using ColorRes = DorvaLin.Core.Base.Resource.Colors;

/// <summary>
/// The Java class name registered here is the name an XML layout must use to create this view.
/// </summary>
[Register("dorvaLin.android.core.views.widget.permissions.PermissionFreeBusyStateIndicatorView")]
public class PermissionFreeBusyStateIndicatorView : View
{
    private FreeBusyState _state;
    public FreeBusyState State
    {
        get
        {
            return _state;
        }

        set
        {
            _state = value;
            // The colour is applied in the setter itself, so assigning the same state again simply
            // repaints the same colour.
            if (_state == FreeBusyState.Busy)
            {
                SetBackgroundColor(ColorRes.FreeBusyStateBusy.ToAndroidColor());
            }
            else if (_state == FreeBusyState.Free)
            {
                SetBackgroundColor(ColorRes.FreeBusyStateFree.ToAndroidColor());
            }
            else
            {
                // Covers every state other than Busy and Free, so an unknown state shows no colour
                // instead of a stale one.
                SetBackgroundColor(Color.Transparent);
            }
        }
    }

    /// <summary>
    /// Used by the Xamarin runtime when it wraps a Java instance that already exists.
    /// </summary>
    protected PermissionFreeBusyStateIndicatorView(IntPtr javaReference, JniHandleOwnership transfer)
    : base(javaReference, transfer)
    {
    }

    public PermissionFreeBusyStateIndicatorView(Context context)
        : base(context)
    {
    }

    public PermissionFreeBusyStateIndicatorView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
    }

    public PermissionFreeBusyStateIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr)
        : base(context, attrs, defStyleAttr)
    {
    }

    public PermissionFreeBusyStateIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        : base(context, attrs, defStyleAttr, defStyleRes)
    {
    }
}
