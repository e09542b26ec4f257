/*
 * Keeps a search box control and a search widget view model in step. The constructor subscribes to
 * the control's term event once, for the binding's lifetime. Each SetValueImpl call detaches from
 * the previous model, copies the new model's settings into the control, and then listens for the
 * model's property changes. After that only SearchTerm travels both ways: model changes through
 * OnWidgetPropertyChanged and typed terms through OnControlSearchTermChanged. Dispose detaches
 * both handlers.
 */
using System;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Android.Core.Views.Controls.Text;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// Joins a search box control to a search widget view model: the model's term, commands,
    /// placeholder, range listener and suggestions go to the control, and typed terms go back.
    /// </summary>
    public class SearchBoxControlWidgetTargetBinding : MvxAndroidTargetBinding
    {
        private ISearchWidgetViewModel _widget;

        public SearchBoxControlWidgetTargetBinding(object target) : base(target)
        {
            if (target is SearchBoxControl control)
            {
                // A target that is not a SearchBoxControl gets no subscription, and the other
                // methods then leave it untouched.
                control.SearchTermChanged += OnControlSearchTermChanged;
            }
        }

        public override Type TargetType => typeof(ISearchWidgetViewModel);

        /// <summary>
        /// OneWay covers only model to control; typed terms go back through the control's event
        /// instead.
        /// </summary>
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (_widget != null)
            {
                _widget.PropertyChanged -= OnWidgetPropertyChanged;
            }

            _widget = value as ISearchWidgetViewModel;
            // A value that is not a search widget model leaves _widget null. The old model is
            // already detached by then, so typed terms are dropped until a new model arrives.
            if (_widget == null || !(target is SearchBoxControl control))
            {
                return;
            }

            control.SearchAsYouType = _widget.SearchAsYouType;
            control.Placeholder = _widget.Placeholder;
            control.ExecuteSearchCommand = _widget.ExecuteSearchCommand;
            control.ClearSearchCommand = _widget.ClearSearchCommand;
            control.RangeEventListener = _widget.RangeEventListener;
            control.Suggestions = _widget.Suggestions;
            control.SearchTerm = _widget.SearchTerm;
            _widget.PropertyChanged += OnWidgetPropertyChanged;
        }

        private void OnWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties, such as Placeholder or Suggestions, reach the control only when a
            // new model is set.
            if (e.PropertyName == nameof(ISearchWidgetViewModel.SearchTerm) && Target is SearchBoxControl control)
            {
                control.SearchTerm = _widget.SearchTerm;
            }
        }

        private void OnControlSearchTermChanged(object sender, EventArgs e)
        {
            if (_widget != null && sender is SearchBoxControl control)
            {
                _widget.SearchTerm = control.SearchTerm;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_widget != null)
                {
                    _widget.PropertyChanged -= OnWidgetPropertyChanged;
                }
                if (Target is SearchBoxControl control)
                {
                    control.SearchTermChanged -= OnControlSearchTermChanged;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
