/*
 * A selectable list of image-quality options. Each row's text shows the item's Caption, one way.
 * Setting SelectedItem finds that item's position in the current ItemsSource and passes it to
 * SelectItemAtPosition, which highlights the row.
 */
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ImageQuality;

[Register("dorvaLin.android.core.views.widget.internal.imageQuality.ImageQualityAdaptiveListView")]
public class ImageQualityAdaptiveListView : AdaptiveListView<ImageQualityValue>
{
    private ImageQualityValue _selectedItem;
    /// <summary>
    /// The default row template; the text view inside it with id itemMainText is what
    /// CreateBindingsForItem binds.
    /// </summary>
    public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_Internal_ImageQualitySelectorItem;
    
    public ImageQualityValue SelectedItem
    {
        get => _selectedItem;
        // The value is stored before the null checks, so the getter returns it even when nothing
        // could be selected because ItemsSource or the value is null.
        set
        {
            _selectedItem = value;

            if (ItemsSource == null || _selectedItem == null)
            {
                return;
            }

            // IndexOf compares with Equals and returns the first match; an item not in the list
            // gives -1, which is passed on unchanged.
            var itemPosition = ItemsSource.ToList().IndexOf(_selectedItem);
            SelectItemAtPosition(itemPosition);
        }
    }
    public ImageQualityAdaptiveListView(Context context) : base(context)
    {
    }

    public ImageQualityAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public ImageQualityAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    /// <summary>
    /// Called for each row with its item; the binding set is applied to the row view, so the
    /// caption updates when the item raises a change.
    /// </summary>
    protected override void CreateBindingsForItem(BindingOwnerListViewItem itemView, ImageQualityValue itemViewModel)
    {
        var itemMainText = itemView.FindViewById<TextView>(Resource.Id.itemMainText);
        
        var set = itemView.CreateBindingSet<BindingOwnerListViewItem, ImageQualityValue>();
        
        set.Bind(itemMainText)
            .For(view => view.Text)
            .To(vm => vm.Caption)
            .OneWay();

        set.Apply();
    }
}
