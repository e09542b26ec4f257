using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using DorvaLin.Android.Core.Rendering;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidFieldsTests
    {
        /// <summary>
        /// The canvas the renderable views measure and draw through wraps text that is wider than the width onto more
        /// lines (never wider than the width), and with a line limit below the lines the text needs it reports the text
        /// as truncated and measures only the allowed lines.
        /// </summary>
        [Fact]
        public void CrossCanvasWrapsTextAndReportsTruncationAtTheLineLimit()
        {
            var canvas = new CrossCanvas(new global::Android.App.Activity(), null);
            var font = CrossFont.Create(10);
            const string text = "aaaa bbbb cccc";

            var oneLine = canvas.MeasureText(text, font);
            var wrapped = canvas.MeasureText(text, font, 45);
            var cut = canvas.MeasureText(text, font, 45, 1, out var cutIsTruncated);
            var fits = canvas.MeasureText(text, font, 45, 2, out var fitsIsTruncated);

            Assert.True(oneLine.Width > 45);
            Assert.True(wrapped.Width <= 45);
            Assert.Equal(2 * oneLine.Height, wrapped.Height);
            Assert.True(cutIsTruncated);
            Assert.Equal(oneLine.Height, cut.Height);
            Assert.False(fitsIsTruncated);
            Assert.Equal(wrapped, fits);
        }

        /// <summary>
        /// The date-time edit field puts date and time side by side where its width is larger than the date time
        /// field minimum (300 points), and one below the other where it is not; it follows a change of the width.
        /// </summary>
        [Fact]
        public void DateTimeFieldEditViewArrangesDateAndTimeForItsWidth()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var view = new DateTimeFieldEditView(new global::Android.App.Activity());
            var date = view.FindViewById<FieldValueAndLabelContainer>(DorvaLin.Android.Core.Resource.Id.DateValueLabelContainer);
            var time = view.FindViewById<FieldValueAndLabelContainer>(DorvaLin.Android.Core.Resource.Id.TimeValueLabelContainer);
            var unspecified = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

            view.Measure(View.MeasureSpec.MakeMeasureSpec(600, MeasureSpecMode.Exactly), unspecified);
            Assert.Same(view.DateTimeFieldContainer, date.Parent);
            Assert.Same(view.DateTimeFieldContainer, time.Parent);
            Assert.Equal(new View[] { date, time }, new[] { view.DateTimeFieldContainer.GetChildAt(0), view.DateTimeFieldContainer.GetChildAt(1) });

            view.Measure(View.MeasureSpec.MakeMeasureSpec(200, MeasureSpecMode.Exactly), unspecified);
            var stack = (ViewGroup)view.DateTimeFieldContainer.Parent;
            Assert.Equal(0, view.DateTimeFieldContainer.ChildCount);
            Assert.Equal(new[] { stack.IndexOfChild(date) + 1, stack.IndexOfChild(time) + 1 },
                new[] { stack.IndexOfChild(time), stack.IndexOfChild(view.DateTimeFieldContainer) });
        }
        /// <summary>
        /// A whole-number field drops the letters the user types into it and keeps the digits.
        /// </summary>
        [Fact]
        public void FieldValueEditTextDropsLettersTypedIntoAWholeNumberField()
        {
            var view = new FieldValueEditText(new global::Android.App.Activity());
            view.ValueEditor = new DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors.IntegerFieldValueEditor(null, () => null, () => null);

            view.TypeText("12a3");

            Assert.Equal("123", view.Text);
        }

        /// <summary>
        /// A renderable list (SimpleRenderableListView bound to its view model) shows one item view per item, each
        /// drawn by the renderer the list renderer made for that item and bound to the item.
        /// </summary>
        [Fact]
        public void RenderableListShowsEachItemWithTheRendererMadeForIt()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var items = new[] { new Item("a"), new Item("b"), new Item("c") };
            var listRenderer = new ListRenderer();
            var view = new SimpleRenderableListView(new global::Android.App.Activity());

            view.SetBindings(new SimpleRenderableListViewModel(listRenderer, items, null));

            Assert.Equal(3, view.ChildCount);
            for (var i = 0; i < items.Length; i++)
            {
                var itemView = (RenderableListItemView)view.GetChildAt(i);
                Assert.Same(items[i], itemView.DataContext);
                Assert.Same(listRenderer.Made[items[i]], itemView.Renderer);
            }
        }

        /// <summary>
        /// A horizontal stack panel in a vertically scrolling parent (height unspecified) gives its children their own
        /// height and is as tall as the tallest one.
        /// </summary>
        [Fact]
        public void HorizontalStackPanelInAScrollingParentIsAsTallAsItsTallestChild()
        {
            var activity = new global::Android.App.Activity();
            var panel = new StackPanelControl(activity) { Orientation = StackPanelControl.LayoutOrientation.Horizontal };
            panel.AddView(new SizedView(activity, 30));
            panel.AddView(new SizedView(activity, 50));

            panel.Measure(View.MeasureSpec.MakeMeasureSpec(400, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

            Assert.Equal(30, panel.GetChildAt(0).MeasuredHeight);
            Assert.Equal(50, panel.MeasuredHeight);
        }

        /// <summary>
        /// A bindable list taken off the window and put back (as on switching tabs) still runs its item command for a
        /// tapped row.
        /// </summary>
        [Fact]
        public void BindableListRunsItsItemCommandAfterItIsAttachedAgain()
        {
            var activity = new global::Android.App.Activity();
            var container = new FrameLayout(activity);
            activity.SetContentView(container);
            new global::Android.App.Instrumentation().CallActivityOnResume(activity);
            var tapped = new List<object>();
            var list = new BindableListView(activity) { Adapter = new RowAdapter(activity), ItemClickCommand = new SimpleCommand<object>(tapped.Add) };
            list.Adapter.ItemsSource = new[] { "a", "b" };

            container.AddView(list);
            container.RemoveView(list);
            container.AddView(list);
            list.PerformItemClick(null, 1, 1);

            Assert.Equal(new object[] { "b" }, tapped);
        }

        private sealed class SizedView : View
        {
            private readonly int _height;

            public SizedView(global::Android.Content.Context context, int height) : base(context)
            {
                _height = height;
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                SetMeasuredDimension(40, GetDefaultSize(_height, heightMeasureSpec));
            }
        }

        private sealed class RowAdapter : BindableAdapter
        {
            public RowAdapter(global::Android.Content.Context context) : base(context, null)
            {
            }

            public override View GetView(int position, View convertView, ViewGroup parent) => convertView ?? new View(Context);

            protected override void SetBindingsForItem(int position, View view, object itemDataContext)
            {
            }
        }

        private sealed class Item : BaseViewModel
        {
            public Item(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        private sealed class ListRenderer : IListRenderer
        {
            public Dictionary<BaseViewModel, IRenderer> Made { get; } = new Dictionary<BaseViewModel, IRenderer>();

            public Color BackgroundColor => Colors.ListWidgetItemBackground;

            public double? EstimatedItemHeight => 20;

            public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
            {
                var renderer = new Renderer();
                Made[listItemViewModel] = renderer;
                return renderer;
            }
        }

        private sealed class Renderer : IRenderer
        {
            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec) => new CrossSize(100, 20);

            public void Draw(ICrossCanvas canvas)
            {
            }
        }
    }
}
