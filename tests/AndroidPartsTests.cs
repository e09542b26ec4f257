using System.Collections.Generic;
using Android.Widget;
using DorvaLin.Android.Core.Views.Widget.Layout.Parts;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;
using DorvaLin.Core.Framework.Common.Executable;
using Google.Android.Material.Tabs;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidPartsTests
    {
        private static PartViewModel Part(string caption)
        {
            var part = new PartViewModel();
            part.Initialize(new PartDefinition { Caption = caption }, null);
            return part;
        }

        /// <summary>
        /// The part selector (as shown in a window) makes one tab per part with the part's caption; the first tab added is
        /// selected and runs SelectPartCommand for its part, setting CurrentPart to another part selects that part's tab and
        /// runs the command for it, and setting the part whose tab is already selected runs nothing.
        /// </summary>
        [Fact]
        public void PartSelectorMakesATabPerPartAndSelectingATabSelectsItsPart()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var activity = new global::Android.App.Activity();
            var view = new PartSelectorView(activity);
            activity.SetContentView(view);
            new global::Android.App.Instrumentation().CallActivityOnResume(activity);

            var selected = new List<PartViewModel>();
            view.SelectPartCommand = new SimpleCommand<PartViewModel>(selected.Add);
            var parts = new[] { Part("Overview"), Part("Details"), Part("History") };
            view.Parts = parts;

            var tabs = view.FindViewById<TabLayout>(DorvaLin.Android.Core.Resource.Id.PartSelectorTabLayout);
            Assert.Equal(3, tabs.TabCount);
            Assert.Equal("History", ((TextView)tabs.GetTabAt(2).View.GetChildAt(0)).Text);
            Assert.Equal(new[] { parts[0] }, selected);

            view.CurrentPart = parts[2];
            Assert.Equal(2, tabs.SelectedTabPosition);
            view.CurrentPart = parts[2];
            Assert.Equal(new[] { parts[0], parts[2] }, selected);

            // Replacing the parts keeps the current part's tab selected, not the first one.
            view.Parts = new[] { parts[0], parts[1], parts[2] };
            Assert.Equal(2, tabs.SelectedTabPosition);
            Assert.Equal(parts[2], selected[selected.Count - 1]);
        }
    }
}
