using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using System.Collections.Generic;
using System.Linq;
using System;
using DorvaLin.Core.DSL.ViewModel.Common;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    /// <summary>
    /// Represents the suggested multi string field view model.
    /// </summary>
    public class SuggestedMultiStringFieldViewModel : SuggestedFieldViewModel
    {
        #region Properties
        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        public System.Collections.Generic.IEnumerable<string> Values { get { return Value.Values.Select(value => value.GetDisplayValue<string>().Trim()); } }
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SuggestedMultiStringFieldViewModel"/> class.
        /// </summary>
        /// <param name="popupViewModelFactory">The popup view model factory.</param>
        /// <param name="windowManager">The window manager.</param>
        /// <param name="valueFormatterService">The value formatter service.</param>
        /// <param name="deviceInfoProvider">The device information provider.</param>
        /// <param name="featureSet">The feature set.</param>
        public SuggestedMultiStringFieldViewModel(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IValueFormatterService valueFormatterService, IDeviceInfoProvider deviceInfoProvider, IFeatureSet featureSet)
            : base(popupViewModelFactory, windowManager, valueFormatterService, deviceInfoProvider, featureSet)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        protected override void OnValueChanged()
        {
            // Values is computed from Value on every read and has no setter or backing field, so
            // bindings only learn that the trimmed list changed through this explicit
            // notification. It must be raised whenever Value changes, or bound views keep showing
            // the old tags.
            OnPropertyChanged(nameof(Values));

            // The base handler still runs after the Values notice, so any change handling done
            // higher up the hierarchy is kept.
            base.OnValueChanged();
        }

        /// <summary>
        /// Adds the action button.
        /// </summary>
        protected override void AddActionButton()
        {
            // The base method is not called, so the tag editor is the only button this override
            // adds. It opens the suggestion selector and is placed above the field. The first
            // argument is passed as a string key exactly as it stands.
            ActionButtons.Add(new FieldActionButtonViewModel("fieldaction_edit_tags", ShowSuggestionSelector, Core.DSL.ViewModel.Widget.Field.ActionButton.ActionButtonType.AboveTheLine));
        }
        #endregion
    }
}
