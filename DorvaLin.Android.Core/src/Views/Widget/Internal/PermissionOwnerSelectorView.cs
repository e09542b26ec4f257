/*
 * Tabbed permission selector in which each child widget becomes a page in one content frame,
 * paired with one of the layout's tab buttons. SetChildren builds a TabDescriptor for each child,
 * records it in _tabs, and then activates the first tab. Button clicks look the tab up in _tabs
 * and switch to it. Attaching and detaching hook and unhook the click handlers on that same list,
 * and SetBindings binds only visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(PermissionOwnerSelectorViewModel))]
  public class PermissionOwnerSelectorView : BindingOwnerRelativeLayout, IChildOwnerWidgetView, IScrollableWidgetView
  {
    private readonly List<TabDescriptor> _tabs = new List<TabDescriptor>();

    public PermissionOwnerSelectorView(Context context) : base(context)
    {
      Inflate(Context, Resource.Layout.Widget_PermissionSelector, this);
    }

    public virtual void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
      var bindingSet = this.CreateBindingSet<PermissionOwnerSelectorView, PermissionOwnerSelectorViewModel>();

      bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

      bindingSet.Apply();
    }

    public void SetChildren(IEnumerable<ICrossWidget<View>> children)
    {
      var tabContainer = FindViewById<LinearLayout>(Resource.Id.tabcontainer);
      var tabContainerContent = FindViewById<FrameLayout>(Resource.Id.tabcontent);

      var index = 0;
      foreach (var child in children)
      {
        var button = tabContainer.FindViewById<Button>(GetTabButtonId(index));
        AddOneTab(child, button, tabContainerContent);
        index++;
      }
      // Needs at least one child; with none, _tabs is empty and indexing it throws.
      ChangeTab(_tabs[0]);
    }

    private void AddOneTab(ICrossWidget<View> child, Button button, FrameLayout tabContent)
    {
      // Every child's view model must be a PermissionSelectorPageViewModel, or this cast throws.
      var viewModel = (PermissionSelectorPageViewModel) child.ViewModel;
      var pageView = child.PlatformView;

      var tabDescriptor = new TabDescriptor(pageView, button, viewModel);
      
      // Add listener
      button.Click += TabButtonClick;
      button.Text = viewModel.TabText;

      // set button or other ui options
      button.Visibility = ViewStates.Visible;
      tabContent.AddView(pageView);

      // remember it
      _tabs.Add(tabDescriptor);
    }

    protected override void OnAttachedToWindow()
    {
      base.OnAttachedToWindow();
      foreach (var tab in _tabs)
      {
        tab.Button.Click -= TabButtonClick;
        // Removing the handler first means one already added by AddOneTab is not added a second
        // time when the view is attached.
        tab.Button.Click += TabButtonClick;
      }
    }

    protected override void OnDetachedFromWindow()
    {
      foreach (var tab in _tabs)
      {
        tab.Button.Click -= TabButtonClick;
      }
      base.OnDetachedFromWindow();
    }

    private void TabButtonClick(object sender, EventArgs e)
    {
      // Tabs are matched by reference to the clicked button; a click from any other sender is
      // ignored.
      var tabbed = _tabs.FirstOrDefault(tab => tab.Button == sender);
      if (tabbed != null)
      {
        ChangeTab(tabbed);
      }
    }

    private void ChangeTab(TabDescriptor tabDescriptor)
    {
      foreach (var tab in _tabs)
      {
        // The chosen tab is activated and every other tab is deactivated.
        if (tab == tabDescriptor)
        {
          tab.ActivateTab();
        }
        else
        {
          tab.DeactivateTab();
        }
      }
    }

    private static int GetTabButtonId(int i)
    {
      switch (i)
      {
        case 0:
          return Resource.Id.tabbutton1;
        case 1:
          return Resource.Id.tabbutton2;
        case 2:
          return Resource.Id.tabbutton3;
        // Indexes 2 and above all map to tabbutton3; for example, index 3 gets the same button as
        // index 2.
        default:
          return Resource.Id.tabbutton3;
      }
    }
  }
}
