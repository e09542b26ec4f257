/*
 * Keeps a separate view state for each widget of a form next to the form's own state. Entries are
 * created on first request and disposed together with the form state.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Form {
    internal class FormViewState : ViewState, IFormViewState {
        /// <summary>
        /// Stays null until the first widget view state is requested.
        /// </summary>
        private Dictionary<IWidgetViewModel, IViewState> _widgetViewStates;

        // IFormViewState members
        public IViewState GetWidgetViewState(IWidgetViewModel widgetViewModel) {
            // A null widget gets a fresh ViewState on each call that is neither stored nor
            // disposed here.
            if (widgetViewModel == null) {
                return new ViewState();
            }

            if (_widgetViewStates == null) {
                _widgetViewStates = new Dictionary<IWidgetViewModel, IViewState>();
            }

            // Repeated requests for the same widget return the same stored instance.
            if (!_widgetViewStates.TryGetValue(widgetViewModel, out var viewState)) {
                viewState = new ViewState();
                _widgetViewStates[widgetViewModel] = viewState;
            }

            return viewState;
        }

        // Overrides
        public override void Dispose() {
            // Each stored widget state is disposed before the dictionary is cleared and the base
            // state is disposed.
            if (_widgetViewStates != null) {
                foreach (var viewState in _widgetViewStates.Values) {
                    viewState.Dispose();
                }

                _widgetViewStates.Clear();
            }

            _widgetViewStates = null;

            base.Dispose();
        }
    }
}
