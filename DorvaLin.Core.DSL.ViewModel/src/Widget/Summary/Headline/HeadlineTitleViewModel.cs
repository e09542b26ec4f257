/*
 * Wraps a field view model as a headline title, exposing the field's StringValue as Value. Load,
 * context, reload and unload calls run on the base first and then on the field. The field's
 * Visibility feeds the widget's visibility aggregator, and field property changes are relayed as
 * this model's own.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.DSL.ViewModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline
{
	public class HeadlineTitleViewModel : WidgetViewModel
	{
		private readonly IFieldViewModel _fieldViewModel;

		/// <summary>
		/// Set in ApplyContext and re-evaluated whenever the field reports a Visibility change.
		/// </summary>
		private IConditionToken _visibilityConditionToken;

		public string Value => _fieldViewModel.StringValue;
		public bool IsMainTitle { get; }

		public HeadlineTitleViewModel(IFieldViewModel fieldViewModel, bool isMainTitle)
		{
			IsMainTitle = isMainTitle;
			_fieldViewModel = fieldViewModel;
		}

		public async override Task LoadInitialAsync(IContext context)
		{
			await base.LoadInitialAsync(context);

			await _fieldViewModel.LoadInitialAsync(context);
		}

		public async override Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// Registered before the event subscription and before the field's ApplyContext, so the
			// token exists when a Visibility change arrives.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(
				() => _fieldViewModel.Visibility);

			_fieldViewModel.PropertyChanged += OnFieldPropertyChanged;

			await _fieldViewModel.ApplyContext(context);
		}

		public async override Task ReloadAsync()
		{
			await base.ReloadAsync();

			await _fieldViewModel.ReloadAsync();
		}

		private void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			switch (eventArgs.PropertyName)
			{
				// These strings must match the field's property names; other names are ignored.
				case "StringValue":
					OnPropertyChanged(nameof(Value));
					break;
				case "Visibility":
					_visibilityConditionToken.Reevaluate();
					break;
			}
		}

		public override void OnUnload()
		{
			// Unsubscribes before unloading the field, so no change events reach this model
			// afterwards.
			_fieldViewModel.PropertyChanged -= OnFieldPropertyChanged;
			_fieldViewModel.OnUnload();

			base.OnUnload();
		}
	}
}
