/*
 * Acts as the Android widget view for SuggestionSelectorViewModel, connecting a custom value
 * editor and a suggestion list to it through one-way MvvmCross bindings. SetBindings wraps the
 * given view model in a new binding context. It then finds both child views by id and applies
 * every binding in one set. The editor is optional: its bindings are skipped when it is missing.
 * The list is bound regardless, so the layout content must already be in place when SetBindings
 * runs.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
	[WidgetViewFor(typeof(SuggestionSelectorViewModel))]
	[InflateWidgetView]
	[Register("dorvaLin.android.core.views.widget.field.suggestion.SuggestionSelectorView")]
	public class SuggestionSelectorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
	{
		/// <summary>
		/// Layout resource for this view; it has to contain the ids that SetBindings looks up.
		/// </summary>
		public static readonly int LayoutId = Resource.Layout.Widget_Field_SuggestionSelector;

		SuggestionListView _suggestionListView;

		public SuggestionSelectorView(Context context) : base(context)
		{
		}

		public SuggestionSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public SuggestionSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// A fresh context is built on every call, replacing any earlier one on this view.
			var bindingContext = new MvxAndroidBindingContext(Context, null, viewModel);

			this.BindingContext = bindingContext;

			FieldValueEditText valueEditText = FindViewById<FieldValueEditText>(Resource.Id.suggestionSelectorCustomValueEditor);
			_suggestionListView = FindViewById<SuggestionListView>(Resource.Id.suggestionList);

			var set = this.CreateBindingSet<SuggestionSelectorView, SuggestionSelectorViewModel>();

			if (valueEditText != null)
			{
				set.Bind(valueEditText)
					.For(view => view.Hint)
					.To(vm => vm.ValueEditorPlaceholderText).OneWay();

				set.Bind(valueEditText)
					.For(view => view.Visibility)
					.To(vm => vm.ValueEditorVisible)
					.WithConversion("Visibility", null).OneWay();

				set.Bind(valueEditText)
					.For(view => view.ValueEditor)
					.To(vm => vm.ValueEditor).OneWay();

				set.Bind(valueEditText)
					.For(view => view.EditingStartedCommand)
					.To(vm => vm.ValueEditingStartedCommand).OneWay();

				set.Bind(valueEditText)
					.For(view => view.EditingFinishedCommand)
					.To(vm => vm.ValueEditingFinishedCommand).OneWay();
			}

			set.Bind(_suggestionListView)
				.For(view => view.ItemsSource)
				.To(vm => vm.Suggestions).OneWay();

			set.Bind(_suggestionListView)
				.For(view => view.ItemSelectedCommand)
				.To(vm => vm.SuggestionSelectedCommand).OneWay();

			set.Bind(_suggestionListView)
				.For(view => view.Selections)
				.To(vm => vm.Selections).OneWay();

			// None of the bindings above take effect until Apply runs.
			set.Apply();
		}
	}
}
