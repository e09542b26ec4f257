/*
 * Serves as the base for toolbar items that run an action through a bound ICommand and take part
 * in responsive layout. Unless the subclass allows repeated execution, a run goes through a
 * one-slot semaphore and the dispatcher's interval check against the last start time, so taps
 * during a run are dropped. Responsive visibility becomes a second VisibilityAggregator condition
 * once InitializeResponsiveness is called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public abstract class ToolbarExecutableItemViewModel<T> : WidgetViewModel<T>, IDefaultHeaderResponsiveItem
    where T: IBaseWidgetDefinition
    {
        private readonly ICrossDispatcher _crossDispatcher;
        /// <summary>
        /// Initial count 1, so at most one locked execution proceeds at a time.
        /// </summary>
        private readonly SemaphoreSlim _executeLock = new SemaphoreSlim(1);
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        /// <summary>
        /// Null until the first run; holds the start time of the last run the dispatcher executed.
        /// </summary>
        private DateTime? _lastExecuteTime;
        private IConditionToken _visibilityToken;
        /// <summary>
        /// Null means no responsive decision, which counts as visible.
        /// </summary>
        private bool? _responsiveVisible;

        public abstract bool AllowRepeatedExecution { get; }
        protected abstract int RepeatedExecutionDelayMSecs { get; }

        protected ToolbarExecutableItemViewModel(ICrossDispatcher crossDispatcher, IDateTimeInfoProvider dateTimeInfoProvider)
        :
            base()
        {
            _crossDispatcher = crossDispatcher;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>
        /// Each read builds a new AsyncCommand around ExecuteItemAsync.
        /// </summary>
        public ICommand ExecuteCommand => new AsyncCommand(ExecuteItemAsync);

        private async Task ExecuteItemAsync()
        {
            if (AllowRepeatedExecution)
            {
                await Execute();
            }
            else
            {
                await LockAndExecute();
            }
        }

        protected abstract Task Execute();

        private async Task LockAndExecute()
        {
            // A call arriving while another holds the lock is ignored instead of queued.
            if (_executeLock.CurrentCount != 0)
            {
                await _executeLock.WaitAsync();

                try
                {
                    // Captured before executing, so the delay is measured from the start of the
                    // previous run, and _lastExecuteTime advances only when the dispatcher reports
                    // a run.
                    var now = _dateTimeInfoProvider.Now;

                    var execute = await _crossDispatcher.ExecuteIfIntervalPassedAsync(Execute, _lastExecuteTime,
                        TimeSpan.FromMilliseconds(RepeatedExecutionDelayMSecs));

                    if (execute)
                    {
                        _lastExecuteTime = now;
                    }
                }
                finally
                {
                    // Released in finally so a throwing Execute does not leave the item
                    // permanently locked.
                    _executeLock.Release();
                }
            }
        }

        /// <summary>
        /// Set by SetParentMenu and cleared in OnUnload.
        /// </summary>
        protected IToolbarMenu ParentMenu { get; private set; }

        public void SetParentMenu(IToolbarMenu parentMenu)
        {
            ParentMenu = parentMenu;
        }

        public void InitializeResponsiveness()
        {
            _visibilityToken = VisibilityAggregator.AddConditionFunc(IsResponsiveVisible);
        }

        private bool IsResponsiveVisible()
        {
            return _responsiveVisible ?? true;
        }

        public void SetResponsiveVisible(bool responsiveVisible)
        {
            // Before InitializeResponsiveness the token is null, so the value is only stored and
            // takes effect once the condition is registered.
            _responsiveVisible = responsiveVisible;

            _visibilityToken?.Reevaluate();
        }

        public void ResetResponsiveness()
        {
            // Clearing the value makes IsResponsiveVisible fall back to visible.
            _responsiveVisible = null;

            _visibilityToken?.Reevaluate();
        }

        public override void OnUnload()
        {
            ParentMenu = null;

            base.OnUnload();
        }
    }
}
