/*
 * Switches a two-row permission list item between a compact closed layout and an expanded open
 * layout, driven by IsOpen. Child views are found by ID on first access and cached in fields. Open
 * and Close resize the icon from dimension resources, change the vertical padding of the main
 * content container, and show or hide the action containers and, when HasConflictsToDisplay is
 * set, the conflict list. Setting LeftActionItems or RightActionItems rebuilds that container's
 * children, with one bound action view per item. Setting InvitationStatusIcon swaps the status
 * image and adjusts the top padding of the right-hand controls.
 */
namespace DorvaLin.Android.Core.Views.Widget.Permissions;

using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using global::Android.Content;
using global::Android.Runtime;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using WidgetResource = Resource.Id;

/// <summary>
/// List item for a permission that expands to show left and right action buttons and, optionally, a
/// conflict list.
/// </summary>
[Register("dorvaLin.android.core.views.Widget.PermissionItemView")]
public class PermissionItemView : TwoRowsListViewItem
{
    /// <summary>
    /// Holds the list last passed to LeftActionItems and is returned by its getter; the container's
    /// views are built from it once, at set time.
    /// </summary>
    private IEnumerable<PermissionActionItemViewModel> _leftActionItems;
    private IEnumerable<PermissionActionItemViewModel> _rightActionItems;
    /// <summary>
    /// Holds the last value passed to IsOpen; the visible layout comes from Open or Close, not from
    /// this field.
    /// </summary>
    private bool _isOpen;
    private ImageView _icon = null;
    private PermissionFreeBusyStateIndicatorView _freeBusyIndicator = null;
    private ImageView _arrowIcon = null;
    private TextView _secondaryTextView = null;
    private TextView _mainTextView = null;
    private ImageView _invitationStatusImageView = null;
    private ViewGroup _leftActionContainer = null;
    private ViewGroup _rightActionContainer = null;
    private MassDataAdaptiveListView _conflictList = null;
    private TextView _conflictListCaption = null;
    /// <summary>
    /// Holds a drawable name for the invitation status; null or empty means no image.
    /// </summary>
    private string _invitationStatusIcon;

    public IEnumerable<PermissionActionItemViewModel> LeftActionItems
    {
        get
        {
            return _leftActionItems;
        }
        // Setting the list rebuilds every action view in the container; it does not add to the
        // existing ones.
        set
        {
            _leftActionItems = value;
            // AddActionItems clears the container without checking it for null, so the layout must
            // contain LeftActionIconContainer before this is set.
            this.AddActionItems(this.LeftActionContainer, this._leftActionItems);
        }
    }

    public IEnumerable<PermissionActionItemViewModel> RightActionItems
    {
        get
        {
            return _rightActionItems;
        }
        set
        {
            _rightActionItems = value;
            // Works like LeftActionItems, but against RightActionIconContainer.
            this.AddActionItems(this.RightActionContainer, this._rightActionItems);
        }
    }

    public bool IsOpen
    {
        get
        {
            return _isOpen;
        }
        // The layout is changed before the flag is stored, and setting the same value again
        // re-runs Open or Close.
        set
        {
            if (value)
            {
                this.Open();
            }

            else
            {
                this.Close();
            }

            // The field changes only after the layout work, so the getter reports the old state
            // while Open or Close runs.
            _isOpen = value;
        }
    }

    /// <summary>
    /// Android uses the (Context, IAttributeSet) constructor when it inflates this view from XML
    /// under the registered Java name.
    /// </summary>
    public PermissionItemView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    /// <summary>
    /// Child views are looked up on first use and cached; they stay null if the layout lacks the
    /// ID.
    /// </summary>
    public ImageView Icon
    {
        get
        {
            if (_icon == null)
            {
                _icon = FindViewById<ImageView>(WidgetResource.itemIcon);
            }

            return _icon;
        }
    }

    public PermissionFreeBusyStateIndicatorView FreeBusyIndicator
    {
        get
        {
            if (_freeBusyIndicator == null)
            {
                _freeBusyIndicator = FindViewById<PermissionFreeBusyStateIndicatorView>(WidgetResource.AvailabilityIndicator);
            }

            return _freeBusyIndicator;
        }
    }

    public ImageView ArrowIcon
    {
        get
        {
            if (_arrowIcon == null)
            {
                _arrowIcon = FindViewById<ImageView>(WidgetResource.itemArrow);
            }

            return _arrowIcon;
        }
    }

    public TextView SecondaryTextView
    {
        get
        {
            if (_secondaryTextView == null)
            {
                _secondaryTextView = FindViewById<TextView>(WidgetResource.itemSecondaryText);
            }

            return _secondaryTextView;
        }
    }

    public TextView MainTextView
    {
        get
        {
            if (_mainTextView == null)
            {
                _mainTextView = FindViewById<TextView>(WidgetResource.itemMainText);
            }

            return _mainTextView;
        }
    }

    public ImageView InvitationStatusImageView
    {
        get
        {
            if (_invitationStatusImageView == null)
            {
                _invitationStatusImageView = FindViewById<ImageView>(WidgetResource.itemInvitationStatusImage);
            }

            return _invitationStatusImageView;
        }
    }

    public string InvitationStatusIcon
    {
        get
        {
            return _invitationStatusIcon;
        }
        set
        {
            // Each set re-applies the image and padding, even when the value has not changed.
            _invitationStatusIcon = value;
            this.UpdateInvitationStatus();
        }
    }

    public ViewGroup LeftActionContainer
    {
        get
        {
            if (_leftActionContainer == null)
            {
                _leftActionContainer = FindViewById<ViewGroup>(WidgetResource.LeftActionIconContainer);
            }

            return _leftActionContainer;
        }
    }

    public ViewGroup RightActionContainer
    {
        get
        {
            if (_rightActionContainer == null)
            {
                _rightActionContainer = FindViewById<ViewGroup>(WidgetResource.RightActionIconContainer);
            }

            return _rightActionContainer;
        }
    }

    public TextView ConflictListCaption
    {
        get
        {
            if (_conflictListCaption == null)
            {
                _conflictListCaption = FindViewById<TextView>(WidgetResource.ConflictListCaption);
            }

            return _conflictListCaption;
        }
    }

    public MassDataAdaptiveListView ConflictList
    {
        get
        {
            if (_conflictList == null)
            {
                _conflictList = FindViewById<MassDataAdaptiveListView>(WidgetResource.ConflictList);
            }

            return _conflictList;
        }
    }

    /// <summary>
    /// Must be set before IsOpen changes, because only Open and Close read it to show or hide the
    /// conflict list.
    /// </summary>
    public bool HasConflictsToDisplay { get; set; }

    private void UpdateInvitationStatus()
    {
        // Without the status image view, neither the image nor the right-side padding is touched.
        if (InvitationStatusImageView == null)
        {
            return;
        }

        // Points are converted to pixels per device; an icon needs less top padding (4) than no
        // icon (12).
        int topPaddingInPoints;
        if (string.IsNullOrEmpty(this.InvitationStatusIcon))
        {
            this.InvitationStatusImageView.SetImageDrawable(null);
            topPaddingInPoints = 12;
        }
        else
        {
            // The name is turned into a drawable resource ID through the context before it is set
            // on the image.
            this.InvitationStatusImageView.SetImageResource(this.Context.GetDrawableId(this.InvitationStatusIcon));
            topPaddingInPoints = 4;
        }

        // The right controls container is optional; the null-conditional call skips padding if it
        // is absent. For example, an icon gives 4 points of top padding and no icon gives 12, both
        // converted to device pixels.
        var rightControlsContainer = this.FindViewById(WidgetResource.permissionRightControlsContainer);
        rightControlsContainer?.SetPadding(0, this.Context.ConvertPointsToPixels(topPaddingInPoints), 0, 0);
    }

    /// <summary>
    /// Creates one PermissionActionItemView per item, in the enumeration order, and binds it to
    /// that item. Two items give two child views. An empty list leaves the container empty.
    /// </summary>
    private void AddActionItems(ViewGroup container, IEnumerable<PermissionActionItemViewModel> items)
    {
        // The container is always cleared, so a null list leaves it empty.
        container.RemoveAllViews();

        if (items == null)
        {
            return;
        }

        foreach (var item in items)
        {
            var actionItemView = new PermissionActionItemView(this.Context);
            actionItemView.SetBindings(item);
            container.AddView(actionItemView);
        }
    }

    /// <summary>
    /// Resizes, pads and shows everything before the single RequestLayout, so one layout pass picks
    /// up all of the changes.
    /// </summary>
    private void Open()
    {
        this.SetIconSizeToOpened();
        this.SetPaddingsToOpened();
        this.ShowActionButtons();
        // When the flag is false, the conflict list's visibility is left as it was.
        if (this.HasConflictsToDisplay)
        {
            this.ShowConflictList();
        }

        this.RequestLayout();
    }

    /// <summary>
    /// Steps run in the reverse order of Open, and one RequestLayout applies all of the size and
    /// visibility changes.
    /// </summary>
    private void Close()
    {
        // When the flag is false here, the conflict views are not hidden, even if an earlier Open
        // showed them.
        if (this.HasConflictsToDisplay)
        {
            this.HideConflictList();
        }

        this.HideActionButtons();
        this.SetIconSizeToClosed();
        this.SetPaddingsToClosed();
        this.RequestLayout();
    }

    /// <summary>
    /// Width and height both use PermissionOpenedImageSize, so the opened icon is square.
    /// </summary>
    private void SetIconSizeToOpened()
    {
        var params_ = this.Icon.LayoutParameters;
        // GetDimensionPixelSize returns the dimension converted to a whole number of pixels for
        // the current display.
        params_.Height = this.Resources.GetDimensionPixelSize(Resource.Dimension.PermissionOpenedImageSize);
        params_.Width = this.Resources.GetDimensionPixelSize(Resource.Dimension.PermissionOpenedImageSize);
        // Reassigning the layout parameters makes the new size take effect.
        this.Icon.LayoutParameters = params_;
    }

    /// <summary>
    /// Restores the standard list item icon size, again square.
    /// </summary>
    private void SetIconSizeToClosed()
    {
        var params_ = this.Icon.LayoutParameters;
        params_.Height = this.Resources.GetDimensionPixelSize(Resource.Dimension.ListItemIconSize);
        params_.Width = this.Resources.GetDimensionPixelSize(Resource.Dimension.ListItemIconSize);
        this.Icon.LayoutParameters = params_;
    }

    private void SetPaddingsToOpened()
    {
        // The opened state uses PermissionOpenedVerticalPadding for both top and bottom.
        this.SetPaddings(Resource.Dimension.PermissionOpenedVerticalPadding);
    }

    private void SetPaddingsToClosed()
    {
        // The closed state goes back to ListItemVerticalPadding, the regular list item spacing.
        this.SetPaddings(Resource.Dimension.ListItemVerticalPadding);
    }

    private void SetPaddings(int paddingResource)
    {
        // Here "padding" is the main content container; if the layout lacks it, the padding change
        // is skipped.
        var padding = this.FindViewById<ViewGroup>(Resource.Id.permissionMainContentContainer);
        if (padding == null)
        {
            return;
        }

        var verticalPadding = this.Resources.GetDimensionPixelSize(paddingResource);
        // Only top and bottom change; the left and right padding from the layout are kept.
        padding.SetPadding(padding.PaddingLeft, verticalPadding, padding.PaddingRight, verticalPadding);
    }

    private void ShowActionButtons()
    {
        // Visible puts the containers back into the layout with whatever action views the last
        // item list created.
        this.LeftActionContainer.Visibility = ViewStates.Visible;
        this.RightActionContainer.Visibility = ViewStates.Visible;
    }

    private void HideActionButtons()
    {
        // Gone, not Invisible, so the closed item reserves no space for the action buttons.
        this.LeftActionContainer.Visibility = ViewStates.Gone;
        this.RightActionContainer.Visibility = ViewStates.Gone;
    }

    private void ShowConflictList()
    {
        // The caption and the list are always shown together.
        this.ConflictListCaption.Visibility = ViewStates.Visible;
        this.ConflictList.Visibility = ViewStates.Visible;
    }

    private void HideConflictList()
    {
        // Hides the list and its caption together, so neither is left showing alone.
        this.ConflictList.Visibility = ViewStates.Gone;
        this.ConflictListCaption.Visibility = ViewStates.Gone;
    }
}
