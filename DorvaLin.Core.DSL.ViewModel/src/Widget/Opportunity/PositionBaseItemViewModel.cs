/*
 * Abstract base for a position row in a tree. It reads the caption, total price and currency
 * fields from the row's dependent data object and subscribes to their value changes so it can
 * raise property-change notifications. It also computes an indent width and a strip of colors from
 * the row's tree level. The constructor attaches the handlers and OnUnload detaches them, so every
 * instance needs OnUnload to release them.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using System;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public abstract class PositionBaseItemViewModel : BaseViewModel
    {
        protected readonly IPositionHelper PositionHelper;
        protected readonly IPositionTreeItem PositionTreeItem;
        protected readonly ICoreField TotalPriceField;
        private readonly ICoreField _captionField;
        private readonly ICoreField _currencyUnitField;
        private Color[] _groupColors;

        protected PositionBaseItemViewModel(IPositionHelper positionHelper, IPositionTreeItem positionTreeItem)
        {
            PositionHelper = positionHelper;
            PositionTreeItem = positionTreeItem;

            // PositionCoreDataObject reads through PositionTreeItem, so the tree item has to be
            // assigned before these lookups run.
            _captionField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.ProductNameField,
                ProductNameChanged);
            TotalPriceField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.TotalPriceField,
                TotalPriceChanged);
            _currencyUnitField = GetCoreFieldAndListenToValueChanges(PositionCoreDataObject, PositionHelper.CurrencyNatField,
                CurrencyNatChanged);

            // The level is read only here, so the indent and the colors are not recomputed if the
            // tree item's level changes later.
            UpdateGroupIndentWidthAndColors();
        }

        public IDependentCoreDataObject PositionCoreDataObject => PositionTreeItem.DependentCoreDataObject;

        public string Caption => _captionField.DisplayValue;

        public string SumText => TotalPriceField.DisplayValue;

        public int GroupLevel => PositionTreeItem.Level;

        public int GroupIndentWidth { get; private set; }

        public abstract int AdditionalIndentWidth { get; }

        public Color[] GroupColors
        {
            get { return _groupColors; } private set
            {
                _groupColors = value;
                OnPropertyChanged(nameof(GroupColors));
            }
        }

        /// <summary>
        /// There is one color per level, up to seven; rows nested deeper than that get no extra
        /// colors or indent.
        /// </summary>
        private static readonly Color[] DefaultGroupColors =
        {
            Colors.OpportunityPositionLevel1,
            Colors.OpportunityPositionLevel2,
            Colors.OpportunityPositionLevel3,
            Colors.OpportunityPositionLevel4,
            Colors.OpportunityPositionLevel5,
            Colors.OpportunityPositionLevel6,
            Colors.OpportunityPositionLevel7
        };

        /// <summary>
        /// The handler stays attached after this returns, and the caller must remove it itself, as
        /// OnUnload does for the three fields below.
        /// </summary>
        protected ICoreField GetCoreFieldAndListenToValueChanges(ICoreDataObject positionCoreDataObject,
            FieldName fieldName, ValueChangedEventHandler valueChangedAction)
        {
            ICoreField coreField = positionCoreDataObject[fieldName];
            coreField.ValueChanged += valueChangedAction;
            return coreField;
        }

        private void UpdateGroupIndentWidthAndColors()
        {
            // Levels are capped at the color count. For example, level 3 gives three colors and 3
            // × OpportunityPositionIndentWidth, level 10 gives seven, and level 0 gives width 0
            // and an empty array.
            int colorCount = Math.Min(DefaultGroupColors.Length, GroupLevel);
            GroupIndentWidth = (int)(colorCount * Dimensions.OpportunityPositionIndentWidth);
            OnPropertyChanged(nameof(AdditionalIndentWidth));

            // The first colorCount default colors are copied into a new array, and the setter then
            // raises GroupColors.
            var colors = new Color[colorCount];
            for (int i = 0; i < colorCount; i++)
            {
                colors[i] = DefaultGroupColors[i];
            }
            GroupColors = colors;
        }

        private void ProductNameChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(Caption));
        }

        private void TotalPriceChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SumText));
        }

        /// <summary>
        /// A currency change alters how the total is displayed, so SumText is refreshed. Derived
        /// classes can override this handler to add their own reaction.
        /// </summary>
        protected virtual void CurrencyNatChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SumText));
        }

        public override void OnUnload()
        {
            // Removing the handlers stops the fields' events from keeping references to this view
            // model after unloading.
            _captionField.ValueChanged -= ProductNameChanged;
            TotalPriceField.ValueChanged -= TotalPriceChanged;
            _currencyUnitField.ValueChanged -= CurrencyNatChanged;

            base.OnUnload();
        }
    }
}
