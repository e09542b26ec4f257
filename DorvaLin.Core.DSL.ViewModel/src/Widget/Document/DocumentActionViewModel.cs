/*
 * View model for one document action: a fixed title, a tap command, an optional long-tap command
 * and a visibility flag whose change notification is always raised on the main thread.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public class DocumentActionViewModel : BaseViewModel, IViewModelWithVisibility
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public string Title { get; }
        public IAsyncCommand TapCommand { get; }
        public IAsyncCommand LongTapCommand { get; }
        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                // Equal values return early, so no notification or dispatcher call happens.
                if (_visibility == value)
                {
                    return;
                }
                _visibility = value;
                _mainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(Visibility)));
            }
        }
        private bool _visibility = true;

        public DocumentActionViewModel(string title, IAsyncCommand tapCommand,
            IMainThreadDispatcher mainThreadDispatcher, IAsyncCommand longTapCommand = null)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            Title = title;
            TapCommand = tapCommand;
            // Stays null when omitted, so bindings must tolerate a missing long-tap command.
            LongTapCommand = longTapCommand;
        }
    }
}
