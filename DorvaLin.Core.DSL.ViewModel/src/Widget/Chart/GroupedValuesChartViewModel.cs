/*
 * Drives a grouped-values chart widget. Once a context is applied, it builds an evaluator and
 * loads values asynchronously. It rebuilds ChartData on the main thread whenever the evaluator
 * reports a change. Each load cancels the previous one and is bracketed by the owning form's
 * progress tracker. The visibility rule registered in Initialize reads ChartData, so it is
 * reevaluated after each update. Tapping an item in read mode opens a table for that item, and
 * OnUnload detaches from the evaluator.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart
{
	public class GroupedValuesChartViewModel : WidgetViewModel<IGroupedValuesChartDefinition>
	{
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IGroupedWidgetValueEvaluatorFactory _groupedWidgetValueEvaluatorFactory;

		private IConditionToken _visibilityConditionToken;

		private IGroupedWidgetValueEvaluator _valueEvaluator;
		/// <summary>
		/// Replaced on every refresh, so that a newer load can cancel the older one.
		/// </summary>
		private CancellationTokenSource _loadCancellationTokenSource;

		public string Caption { get; private set; }

		private ChartData _chartData;

		public ChartData ChartData
		{
			get { return _chartData; }
			set
			{
				_chartData = value;
				// The dependent properties are raised together with ChartData because their
				// getters derive from it.
				OnPropertyChanged(nameof(ChartDataVisible));
				OnPropertyChanged(nameof(NoDataExistsTextVisible));
				OnPropertyChanged(nameof(ChartData));
			}
		}

		public bool ChartDataVisible =>
			ChartData != null && ChartData.Items.Any();

		public string NoDataExistsText => Strings.NoDataRecordsAvailableMessage;
		/// <summary>
		/// When ChartData is null (not yet loaded, or null values), neither the chart nor the text
		/// shows. An empty item list shows only the text.
		/// </summary>
		public bool NoDataExistsTextVisible => ChartData != null && !ChartData.Items.Any();

		/// <summary>
		/// A new command instance is created on every read of this property.
		/// </summary>
		public ICommand<ChartDataItem> ChartItemTappedCommand => new SimpleCommand<ChartDataItem>(NavigateToTableView);

		public GroupedValuesChartViewModel(
			IMainThreadDispatcher mainThreadDispatcher,
			IGroupedWidgetValueEvaluatorFactory groupedWidgetValueEvaluatorFactory)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_groupedWidgetValueEvaluatorFactory = groupedWidgetValueEvaluatorFactory;
		}

		public override void Initialize()
		{
			base.Initialize();

			Caption = Definition.Caption ?? string.Empty;

			// The widget stays hidden until data arrives. Afterwards it is hidden when there are
			// no items, unless AutoHide is DISABLED.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() =>
				ChartData != null &&
				(ChartData.Items.Any() ||
				Definition.AutoHide == AutoHideMode.DISABLED));
		}

		public async override Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// The lambda reads the owner form's script context when it is invoked, not now, and
			// yields null when no form is attached.
			_valueEvaluator = _groupedWidgetValueEvaluatorFactory.CreateChartEvaluator(
				context,
				new ScriptContextProvider(() => OwnerForm?.ScriptContext),
				Definition);

			// With a null evaluator, ChartData stays null, so the widget stays hidden and no
			// progress is started.
			if (_valueEvaluator != null)
			{
				_valueEvaluator.ValueChanged += OnValueChanged;

				await RefreshChartAsync();
			}
		}

		private void OnValueChanged(IValueEvaluator valueEvaluator)
		{
			// The refresh is started without being awaited, because this handler is synchronous.
			RefreshChartAsync().Forget();
		}

		private async Task RefreshChartAsync()
		{
			if (_valueEvaluator == null)
			{
				return;
			}

			// Every path after this Start reaches exactly one Finish. If the load throws, a catch
			// calls it, and otherwise the finally inside the dispatched action calls it.
			OwnerForm?.ProgressTracker.Start();

			IGroupedWidgetValues values;

			try
			{
				// When the evaluator observes the token, an older overlapping load ends in
				// OperationCanceledException. It then finishes its own progress start and returns
				// without touching ChartData.
				_loadCancellationTokenSource?.Cancel();
				_loadCancellationTokenSource = new CancellationTokenSource();

				values = await _valueEvaluator.GetValueAsync(
					cancellationToken: _loadCancellationTokenSource.Token);
			}
			catch (OperationCanceledException)
			{
				OwnerForm?.ProgressTracker.Finish();
				return;
			}
			catch
			{
				OwnerForm?.ProgressTracker.Finish();
				throw;
			}

			// The ChartData setter raises property changes, so it runs through the dispatcher.
			// Finish sits in the finally, so a throwing setter still balances the Start.
			_mainThreadDispatcher.Invoke(() =>
			{
				try
				{
					SetChartData(values);

					_visibilityConditionToken?.Reevaluate();
				}
				finally
				{
					OwnerForm?.ProgressTracker.Finish();
				}
			});
		}

		private void SetChartData(IGroupedWidgetValues values)
		{
			// Clearing the chart also hides the widget through the visibility rule.
			if (values == null)
			{
				ChartData = null;
				return;
			}

			ChartData = new ChartData(values)
			{
				ChartType = Definition.ChartType,
				ShowLegend = Definition.ShowLegend,
				ShowDataLabel = Definition.ShowDataLabel,
				LegendPosition = Definition.ChartLegendPosition
			};
		}

		private void NavigateToTableView(ChartDataItem tappedChartDataItem)
		{
			// Taps are ignored in any mode other than Read, for example while editing.
			if (Mode != FormState.Read)
			{
				return;
			}

			var itemsContextItem = tappedChartDataItem?.CreateItemsContextItem();
			if (itemsContextItem == null)
			{
				return;
			}

			// For a caption Sales and an item label North, this gives Sales - North.
			var tableCaption = StringUtil.Join(" - ", Caption, tappedChartDataItem.Label);

			var navigationOptions = new NavigationOptions(NavigationFlags.None)
				.WithExportedContext(context => context.ExportMain(itemsContextItem))
				.WithFormParameters(formParametersBuilder =>
				{
					if (!string.IsNullOrEmpty(tableCaption))
					{
						formParametersBuilder.WithParameter(new TitleFormParameter(tableCaption));
					}
				});

			OwnerForm?.Navigate(new IntentProperty("smartdesign.base.ShowTable"), navigationOptions);
		}

		public override void OnUnload()
		{
			// Unsubscribing first stops the evaluator from triggering refreshes during teardown.
			// Setting the field to null makes any later RefreshChartAsync return early.
			if (_valueEvaluator != null)
			{
				_valueEvaluator.ValueChanged -= OnValueChanged;
				_valueEvaluator.OnUnload();
				_valueEvaluator = null;
			}

			base.OnUnload();
		}
	}
}
