/*
 * Shows a chart of aggregated values grouped by one input field of a context item. ApplyContext
 * resolves the context item, takes a change tracker token for its object type, loads the data and
 * then subscribes to source replacement. LoadChartData loads grouped values and drops null groups.
 * It orders them by the field's possible-values order if it has one, and by display text if not.
 * SetChartData then builds the items with colours that repeat in a cycle. Data is reloaded when
 * the source is replaced with a valid one, or when the widget is shown again and the token reports
 * changes. OnUnload removes the subscription.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.ViewModel.Common;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Chart
{
    public class GroupedValueChartViewModel : WidgetViewModel<IGroupedValueChartDefinition>
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDataObjectRepository _dataObjectRepository;
        private IMassDataContextItemWithGrouping _groupingContextItem;
        private IContextItemWithDataObjectSource _sourceContextItem;
        private IVersionTrackerToken _changeTrackerToken;
        private ChartData _chartData;
        private FieldDefinition _inputFieldDefinition;

        public string Caption { get; private set; }

        /// <summary>
        /// False when ChartData is null, when its Items are null, or when Items is empty.
        /// </summary>
        public bool IsChartDataAvailable => ChartData?.Items?.Any() == true;

        public ChartData ChartData
        {
            get
            {
                return _chartData;
            }
            set
            {
                _chartData = value;
                // Both notifications go through the main thread dispatcher, because this setter is
                // also reached from async loads and from event handlers. IsChartDataAvailable is
                // raised too, because it is derived from ChartData.
                _mainThreadDispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(IsChartDataAvailable));
                    OnPropertyChanged(nameof(ChartData));
                });
            }
        }

        public string NoDataExistsText { get; } = Strings.NoDataRecordsExist;
        
        /// <summary>
        /// Colours are used in a cycle by item position, so the ninth item uses the first colour
        /// again.
        /// </summary>
        private static readonly Color[] s_ColorSet =
        {
            Colors.ChartColorDarkBlue,
            Colors.ChartColorLightBlue,
            Colors.ChartColorYellow,
            Colors.ChartColorRed1,
            Colors.ChartColorGreen,
            Colors.ChartColorPurple,
            Colors.ChartColorRed2,
            Colors.ChartColorGrayBlueGreen
        };

        public GroupedValueChartViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IValueFormatterService valueFormatterService,
            IDataObjectRepository dataObjectRepository)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _valueFormatterService = valueFormatterService;
            _dataObjectRepository = dataObjectRepository;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The cast throws if the definition does not implement ICaptionedItemDefinition. A
            // missing caption gives a null Caption.
            Caption = ((ICaptionedItemDefinition)Definition).Caption?.TranslationValue;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            try
            {
                // If InvalidContextItemException is thrown, the remaining steps are skipped,
                // including the SourceReplaced subscription.
                var contextItem = context.GetItemOrPrimary(Definition.DataSource.ContextItemName);
                // The item may implement both interfaces, one of them or neither. Without the
                // grouping interface, LoadChartData does nothing and no token is taken.
                _groupingContextItem = contextItem as IMassDataContextItemWithGrouping;
                _sourceContextItem = contextItem as IContextItemWithDataObjectSource;

                if (_groupingContextItem != null)
                {
                    _changeTrackerToken =
                       _dataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(_groupingContextItem.ObjectType.Name);
                }

                await LoadChartData();

                if (_sourceContextItem != null)
                {
                    // The subscription is made only after the first load, and OnUnload removes it.
                    _sourceContextItem.SourceReplaced += ContextItemOnSourceReplaced;
                }
            }
            catch (InvalidContextItemException)
            {
                // nothing to do if context item is invalid
            }
        }

        private async Task LoadChartData()
        {
            _changeTrackerToken?.Update();

            if (_groupingContextItem != null)
            {
                try
                {
                    // If the definition lookup throws, _inputFieldDefinition keeps the value from
                    // an earlier load. If the field is absent, TryGetValue sets it to null, and
                    // display text falls back to ToString.
                    _objectTypeDefinitionRepository.GetByObjectType(_groupingContextItem.ObjectType).Fields.TryGetValue(Definition.InputField.Name, out _inputFieldDefinition);
                }
                catch (DefinitionNotFoundException)
                {
                }

                GroupedValueList groupedValues = await _groupingContextItem.LoadGroupedValuesAsync(Definition.InputField.Name);
                if (_inputFieldDefinition?.PossibleValues?.Any() == true)
                {
                    // This maps each possible value's database value to its position. For possible
                    // values A, B and C it gives {A:0, B:1, C:2}, so groups C and A sort as A, C.
                    // Duplicate database values would make ToDictionary throw.
                    var valueToOrderIndex = _inputFieldDefinition?.PossibleValues?.Select((value, index) => new KeyValuePair<object, int>(value.GetDatabaseValue<object>(), index)).ToDictionary(pair => pair.Key, pair => pair.Value);

                    // Null group values are removed before sorting. The comparer puts any value
                    // missing from the map after the mapped ones.
                    SetChartData(groupedValues.Values.Where(gV => gV.GroupFieldValue != null).OrderBy(value => value, new GroupValueComparer(valueToOrderIndex)));
                }
                else
                {
                    // Without possible values, groups are sorted by their formatted text, using
                    // the default string ordering.
                    SetChartData(groupedValues.Values.Where(gV => gV.GroupFieldValue != null).OrderBy(value => GetDisplayValue(value.GroupFieldValue)));
                }
            }
        }

        private void SetChartData(IEnumerable<GroupedValue> groupedValues)
        {
            var chartDataItems = new List<ChartDataItem>();

            foreach (GroupedValue groupedValue in groupedValues)
            {
                // The running count is used as the item's position, so the colours follow the
                // sorted order.
                var chartDataItem = CreateChartDataItem(chartDataItems.Count, groupedValue);
                chartDataItems.Add(chartDataItem);
            }

            ChartData = new ChartData
            {
                ChartType = Definition.ChartType,
                Items = chartDataItems,
                ShowLegend = Definition.ShowLegend,
                LegendPosition = Definition.ChartLegendPosition
            };
        }

        private ChartDataItem CreateChartDataItem(int itemCount, GroupedValue groupedValue)
        {
            // Example with 8 colours: positions 0 to 7 map to themselves, position 8 gives 0 and
            // position 9 gives 1.
            var colorIndex = itemCount % s_ColorSet.Length;

            return new ChartDataItem
            {
                Label = GetDisplayValue(groupedValue.GroupFieldValue),
                Value = groupedValue.AggregatedValue,
                FillColor = s_ColorSet[colorIndex]
            };
        }

        private string GetDisplayValue(object groupedValueGroupFieldValue)
        {
            // Uses the field-aware formatter when a field definition was found, and the raw
            // value's ToString otherwise.
            return _inputFieldDefinition == null ? groupedValueGroupFieldValue.ToString() : _valueFormatterService.Format(groupedValueGroupFieldValue, _inputFieldDefinition);
        }

        private void ContextItemOnSourceReplaced(IContextItemWithDataObjectSource contextitem, DataObjectSourceReplacedEventArgs eventargs)
        {
            if (contextitem.SourceValid)
            {
                // The reload is not awaited, so the event handler returns at once.
                LoadChartData().Forget();
            }
            else
            {
                // Clearing the data also makes IsChartDataAvailable false, so the no-data text can
                // be shown.
                ChartData = null;
            }
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            // A reload needs three things: a grouping item, a source that is absent or valid, and
            // a token that reports changes. Otherwise the existing chart stays as it is.
            if (_groupingContextItem != null)
            {
                if (_sourceContextItem == null || _sourceContextItem.SourceValid)
                {
                    if (_changeTrackerToken?.HasChanges(true) == true)
                    {
                        LoadChartData().Forget();
                    }
                }
            }
        }

        public override void OnUnload()
        {
            if (_sourceContextItem != null)
            {
                // Unsubscribing stops the source from calling back into this unloaded view model.
                _sourceContextItem.SourceReplaced -= ContextItemOnSourceReplaced;
            }

            base.OnUnload();
        }
    }

    /// <summary>
    /// Orders grouped values by the position their group value has in the given map. Values missing
    /// from the map sort after every mapped value, and two unmapped values compare as equal.
    /// </summary>
    public class GroupValueComparer : IComparer<GroupedValue>
    {
        private readonly Dictionary<object, int> _dictionary;

        public GroupValueComparer(Dictionary<object, int> dictionary)
        {
            _dictionary = dictionary;
        }

        public int Compare(GroupedValue left, GroupedValue right)
        {
            object leftValue = left?.GroupFieldValue;
            object rightValue = right?.GroupFieldValue;

            // Example with map {A:0, B:1}: Compare(B, A) gives 1, Compare(X, A) gives 1 because X
            // is unmapped, and Compare(X, Y) gives 0.
            if ((leftValue == null && rightValue == null) ||
                (!_dictionary.ContainsKey(leftValue) && !_dictionary.ContainsKey(rightValue)))
            {
                return 0;
            }

            if (leftValue == null || !_dictionary.ContainsKey(leftValue))
            {
                return 1;
            }

            if (rightValue == null || !_dictionary.ContainsKey(rightValue))
            {
                return -1;
            }

            // Both values are mapped here, so their positions decide the order.
            return _dictionary[leftValue].CompareTo(_dictionary[rightValue]);
        }
    }
}
