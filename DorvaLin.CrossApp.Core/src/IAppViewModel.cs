/*
 * View-model contract for the app shell, exposing its window, a progress flag, an optional logo,
 * the current page and commands to reset that page or go back, with change notification through
 * INotifyPropertyChanged. The internal extension adds window hosting and the session flow,
 * including showing login, showing and finishing sessions, and suspend and resume calls.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Session;

namespace DorvaLin.CrossApp.Core
{
    public interface IAppViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        IWindow Window { get; }

        bool ProgressVisible { get; }

        ICrossImage? Logo { get; }

        ICrossPage CurrentPage { get; }

        ICommand ResetCurrentPageCommand { get; }

        IFunction<bool> GoBackCommand { get; }
    }

    internal interface IInternalAppViewModel : IAppViewModel, IWindowHost
    {
        event EventHandler SessionShown;

        bool IsSessionShown { get; }

        void ShowProgress();

        Task<LoginResult> ShowLoginPageAsync();

        /// <summary>
        /// Resolves to an AppSessionFinishReason for the session it shows.
        /// </summary>
        Task<AppSessionFinishReason> ShowSessionAsync(IAppSession appSession);

        Task FinishSessionAsync(AppSessionFinishReason reason);

        void OnAppSuspending();

        void OnAppResumed();
    }
}
