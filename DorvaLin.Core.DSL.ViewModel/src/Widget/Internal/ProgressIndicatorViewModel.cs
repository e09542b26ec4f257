using System;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// Shows an progress indicator with optional progress text.<br/>
    /// </summary>
    public class ProgressIndicatorViewModel : WidgetViewModel<IWidgetDefinition>
    {
        /// <summary>
        /// Zero-based index of the current item; CalculateProgressText displays it one-based.
        /// </summary>
        int _currentItemIndex;
        readonly int _itemCount;
        string _currentItemName;

        /// <summary>
        /// The caption of the widget.
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// An optional message to display in the widget.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The visibility of the progress text.<br/>
        /// Only visible <see cref="_itemCount"/> is greater then <c>1</c> (one).
        /// </summary>
        public bool IsProgressTextVisible => _itemCount > 1;

        /// <summary>
        /// The visibility of the <see cref="Message"/>.<br/>
        /// Only visible when <see cref="Message"/> is not <c>null</c> or empty.
        /// </summary>
        public bool IsMessageVisible => !string.IsNullOrEmpty(Message);

        /// <summary>
        /// The progress text to display.
        /// </summary>
        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; OnPropertyChanged(nameof(ProgressText)); }
        }
        /// <summary>
        /// Starts empty so the binding shows nothing before the first SetCurrentItem call.
        /// </summary>
        string _progressText = string.Empty;

        /// <summary>
        /// Creates a new <see cref="ProgressIndicatorViewModel"/>.
        /// </summary>
        /// <param name="caption">The text to display as a caption, e.g. in the upper progress bar.</param>
        /// <param name="itemCount">Consider <paramref name="itemCount"/> greater then one <see cref="IsProgressTextVisible"/> will be true.</param>
        /// <param name="message">An optional message. Default is <c>null</c>.<br/>Consider the message is not <c>null</c> and not empty <see cref="IsMessageVisible"/> will be true.</param>
        public ProgressIndicatorViewModel(string caption, int itemCount, string message = null)
        {
            Caption = caption;
            _itemCount = itemCount;
            Message = message;
        }

        /// <summary>
        /// Sets the current progress item.
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <param name="itemName"></param>
        public void SetCurrentItem(int itemIndex, string itemName)
        {
            _currentItemIndex = itemIndex;
            _currentItemName = itemName;
            // Setting the property raises ProgressText on every call, even when the text is
            // unchanged.
            ProgressText = CalculateProgressText();
        }

        /// <summary>
        /// Calculates the progress text and returns it.
        /// </summary>
        /// <returns></returns>
        private string CalculateProgressText()
        {
            // A single item, or a count of zero or less, shows no step counter.
            if (_itemCount <= 1)
            {
                return string.Empty;
            }
            // Converts to one-based and clamps into 1..itemCount; with a count of 5, index -3
            // shows 1, index 2 shows 3 and index 9 shows 5.
            var itemIndex = Math.Max(1, Math.Min((_currentItemIndex + 1), _itemCount));
            // Trim drops the trailing space when the item name is null or empty, e.g. "3/5"
            // instead of "3/5 ".
            var progressText = string.Format("{0}/{1} {2}", itemIndex, _itemCount, _currentItemName).Trim();
            return progressText;
        }
    }
}
