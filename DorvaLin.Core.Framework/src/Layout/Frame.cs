/*
 * Holds the columns of one navigation frame as a list of form containers, one per column, plus a
 * main column whose header and app id are exposed for the window to bind to. Navigate sends each
 * request down one of three paths: replace the form in the source form's column, fill a frame that
 * is still empty (first placing any forms kept from a previous frame), or place the form in the
 * column given by the intent's PagesToKeep. Each path creates containers as needed, sets the form
 * and notifies the layout modifier service. Loading then runs as fire-and-forget async passes that
 * repeat while new forms keep being set. These passes end in LoadingFinished, which copies the
 * main column's header and app id. Layout gives every column an equal ratio, lets the modifier
 * service run, and then computes effective ratios in which the main column takes whatever width is
 * left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.Framework.Layout
{
    internal class Frame : BaseViewModel, ILayoutableFrame, IFormParent
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ILayoutModifierService _layoutModifierService;
        private readonly IParentWindow _parentWindow;

        /// <summary>
        /// Starts true, so the first LayoutIfNeeded always does a full layout-and-load pass instead
        /// of only recomputing ratios.
        /// </summary>
        public bool NeedsFullRelayout { get; set; } = true;

        /// <summary>
        /// True only while Navigate runs MakeFrameReplaceNavigation. Nested navigations reach
        /// Navigate again through AutoNavigationRequest, and this flag keeps them from starting
        /// their own chained load, since the frame replace path loads through
        /// LayoutAndLoadIfNeededAsync.
        /// </summary>
        private bool _frameReplaceNavigationInProgress = false;
        /// <summary>
        /// Set by every sub-form navigation and cleared at the start of each load pass. It drives
        /// the repeat loops in ChainLoadSameFrameNavigationAsync and LayoutAndLoadIfNeededAsync.
        /// </summary>
        private bool _didSetFormSinceLastLoad;
        /// <summary>
        /// Incremented per load pass, so an older pass that resumes after an await can tell it has
        /// been overtaken.
        /// </summary>
        private int _loadPassId;

        public IntentDefinition SourceIntent { get; }
        public NavigationFlags SourceNavigationFlags { get; }

        internal readonly IList<FormContainer> FormContainers = new List<FormContainer>();
        public int ColumnCount
        {
            get { return FormContainers.Count; }
        }
        public int MainColumn { get; set; }

        private IHeaderContent _mainFormHeaderContent = new CustomHeaderContent(null, null);
        public IHeaderContent MainFormHeaderContent
        {
            get { return _mainFormHeaderContent; }
            set
            {
                // The header tells of a new title (a calendar view chosen) through ContentChanged;
                // it is passed up as a change of the header, which the window's title reads.
                if (_mainFormHeaderContent != null)
                {
                    // The old header is unsubscribed first, so that after a replacement its
                    // changes no longer raise MainFormHeaderContent.
                    _mainFormHeaderContent.ContentChanged -= OnMainFormHeaderContentChanged;
                }
                _mainFormHeaderContent = value;
                if (value != null)
                {
                    value.ContentChanged += OnMainFormHeaderContentChanged;
                }
                // Raised on every assignment, even when the same instance is set again, so
                // bindings always re-read the header after LoadingFinished.
                OnMainFormHeaderContentChanged(this, null);
            }
        }

        private void OnMainFormHeaderContentChanged(object sender, ContentChangedEventArgs eventArgs)
        {
            // PropertyChanged goes through the main-thread dispatcher, so bindings get it on that
            // thread whatever thread the header raised ContentChanged on.
            _mainThreadDispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(MainFormHeaderContent));
            });
        }

        public NavigationDirection DirectionHint { get; set; }

        private string _appId = string.Empty;
        public virtual string AppId
        {
            get { return _appId; }
            private set
            {
                _appId = value;
                // As with the header, the change notice is dispatched to the main thread. The
                // field itself is written on the caller's thread before that.
                _mainThreadDispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(AppId));
                });
            }
        }

        public bool NeedsRatioRecalculation { get; set; }
        public float[] EffectiveColumnRatios { get; private set; }

        public bool[] SeparatorVisibilities { get; private set; }


        public Frame(IMainThreadDispatcher mainThreadDispatcher, ILayoutModifierService layoutModifierService, IParentWindow parentWindow, IntentDefinition sourceIntent, NavigationFlags sourceNavigationFlags, IProgressTracker progressTracker = null)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _layoutModifierService = layoutModifierService;
            _parentWindow = parentWindow;

            SourceIntent = sourceIntent;
            SourceNavigationFlags = sourceNavigationFlags;
            ProgressTracker = progressTracker ?? new ProgressTracker();
        }

        /// <summary>
        /// Form replacement is checked first, so a request with ReplaceSourceForm never counts as a
        /// frame replace even on an empty frame.
        /// </summary>
        public virtual void Navigate(NavigationRequest navigationRequest, LayoutInfo layoutInfo, IFormViewModel[] formsKeptFromPreviousFrame = null)
        {
            if (IsFormReplaceNavigation(navigationRequest))
            {
                MakeFormReplaceNavigation(navigationRequest, layoutInfo);
                return;
            }

            if (IsFrameReplaceNavigation(navigationRequest))
            {
                // The flag stays set only for the synchronous part of the frame replace, which
                // runs up to the first await inside LayoutAndLoadIfNeededAsync.
                _frameReplaceNavigationInProgress = true;

                MakeFrameReplaceNavigation(navigationRequest, layoutInfo, formsKeptFromPreviousFrame);

                _frameReplaceNavigationInProgress = false;
                // If the layout-and-load pass completed without suspending, it saw the flag still
                // set and skipped its own LoadingFinished, so it is called here. If the pass did
                // suspend, it calls LoadingFinished again when it finishes.
                LoadingFinished();
                
                OnPropertyChanged(nameof(ColumnCount));
                return;
            }

            MakeSubFormNavigation(navigationRequest, layoutInfo);

            // Nested auto-navigations made during a frame replace skip this. The frame replace's
            // own layout pass picks up their forms through _didSetFormSinceLastLoad.
            if (!_frameReplaceNavigationInProgress)
            {
                ChainLoadSameFrameNavigationAsync().Forget();
            }
        }

        private bool IsFormReplaceNavigation(NavigationRequest navigationRequest)
        {
            return navigationRequest.Flags.HasFlag(NavigationFlags.ReplaceSourceForm);
        }

        private void MakeFormReplaceNavigation(NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            int columnIndex;
            // If the source form is not in this frame, the request is dropped without any change.
            if (!FindForm(navigationRequest.SourceForm, out columnIndex))
            {
                return;
            }

            MakeSubFormNavigation(navigationRequest, columnIndex, layoutInfo);

            ChainLoadSameFrameNavigationAsync().Forget();
        }

        private bool IsFrameReplaceNavigation(NavigationRequest navigationRequest)
        {
            // Matches only a fresh frame, one with no columns yet, that was created for this same
            // intent.
            return navigationRequest.Intent == SourceIntent && ColumnCount == 0;
        }

        private void MakeFrameReplaceNavigation(NavigationRequest navigationRequest, LayoutInfo layoutInfo, IFormViewModel[] formsKeptFromPreviousFrame)
        {
            if (formsKeptFromPreviousFrame != null)
            {
                SetKeptForms(formsKeptFromPreviousFrame);
            }

            MakeSubFormNavigation(navigationRequest, layoutInfo);

            LayoutAndLoadIfNeededAsync(layoutInfo).Forget();
        }

        private void MakeSubFormNavigation(NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            // PagesToKeep doubles as the target column: columns 0..PagesToKeep-1 stay and the new
            // form goes into the next one. For example, PagesToKeep 1 puts the form in column 1.
            var targetColumnIndex = navigationRequest.Intent.PagesToKeep;
            MakeSubFormNavigation(navigationRequest, targetColumnIndex, layoutInfo);
        }

        private void MakeSubFormNavigation(NavigationRequest navigationRequest, int targetColumnIndex, LayoutInfo layoutInfo)
        {
            // Containers up to the target index are created if missing. Containers to the right of
            // it are left in place.
            CreateFormContainer(targetColumnIndex, navigationRequest.Flags);
            SetForm(targetColumnIndex, navigationRequest.TargetForm, false, false);

            _didSetFormSinceLastLoad = true;

            _layoutModifierService.OnAfterNavigateInFrame(this, navigationRequest, layoutInfo);

            if (navigationRequest.AutoNavigationRequest != null)
            {
                // A chained auto-navigation is run recursively with the same layout info, so it
                // may add further columns before any loading starts.
                Navigate(navigationRequest.AutoNavigationRequest, layoutInfo);
            }
        }

        private async Task ChainLoadSameFrameNavigationAsync()
        {
            // Loading repeats until a whole pass finishes without a new form being set.
            do
            {
                await LoadIfNeededAsync();
            }
            while (_didSetFormSinceLastLoad);

            LoadingFinished();
        }

        private async Task LoadIfNeededAsync()
        {
            // Cleared before the pass so that a SetForm made during an await shows up. The loop
            // then stops early, because the container list may have changed. It also stops when a
            // newer pass has started in the meantime.
            var passId = ++_loadPassId;
            _didSetFormSinceLastLoad = false;
            foreach (var formContainer in FormContainers)
            {
                await formContainer.LoadIfNeededAsync();
                if (_didSetFormSinceLastLoad || passId != _loadPassId)
                {
                    break;
                }
            }
        }

        private void SetKeptForms(IFormViewModel[] formsKeptFromPreviousFrame)
        {
            // Kept form i goes into column i and is flagged both preloaded and kept, with no
            // navigation flags on its container.
            for (var i = 0; i < formsKeptFromPreviousFrame.Length; i++)
            {
                CreateFormContainer(i, NavigationFlags.None);
                SetForm(i, formsKeptFromPreviousFrame[i], true, true);
            }
        }


        public virtual bool CanHandleNavigation(NavigationRequest navigationRequest)
        {
            int columnIndex;
            // A frame can handle only requests whose source form sits in one of its columns.
            if (!FindForm(navigationRequest.SourceForm, out columnIndex))
            {
                return false;
            }

            if (IsFormReplaceNavigation(navigationRequest))
            {
                return true;
            }

            if (_frameReplaceNavigationInProgress)
            {
                // During a frame replace, only the column test applies, because columns are still
                // being built.
                return columnIndex < navigationRequest.Intent.PagesToKeep;
            }

            // Outside a frame replace, both tests must hold. For example, with 4 columns and
            // PagesToKeep 2, source column 1 passes (1<2 and 3<4). Source column 0 with
            // PagesToKeep 1 and 1 column fails (0+1 is not < 1).
            return columnIndex < navigationRequest.Intent.PagesToKeep &&
                   columnIndex + navigationRequest.Intent.PagesToKeep < ColumnCount;
        }

        public IFormViewModel[] ExtractFormsToKeep(NavigationRequest navigationRequest)
        {
            int columnIndex;
            if (!FindForm(navigationRequest.SourceForm, out columnIndex))
            {
                return null;
            }

            var numberOfFormsToKeep = navigationRequest.Intent.PagesToKeep;

            // The window ends at the source column and goes back PagesToKeep-1 columns. For
            // example, source column 3 with PagesToKeep 2 gives columns 2 and 3. Source column 0
            // with PagesToKeep 2 gives columns 0 and 1, and an index past ColumnCount yields null
            // through GetForm.
            return Enumerable.Range(Math.Max(0, columnIndex - numberOfFormsToKeep + 1), numberOfFormsToKeep).Select(GetForm).ToArray();
        }

        private void LoadingFinished()
        {
            // The main column's header and app id are used only once its container reports Loaded.
            // Otherwise an empty header and an empty app id are published.
            if (FormContainers.Any() && MainColumn < ColumnCount && FormContainers[MainColumn].Loaded)
            {
                MainFormHeaderContent = FormContainers[MainColumn].HeaderContent;
                AppId = FormContainers[MainColumn].AppId;
            }
            else
            {
                MainFormHeaderContent = new CustomHeaderContent(null, null);
                AppId = string.Empty;
            }
        }
        
        public void DisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            // This only marks the frame. The relayout itself happens on the next LayoutIfNeeded.
            NeedsFullRelayout = true;

            foreach (var formContainer in FormContainers)
            {
                formContainer?.Form?.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        public void LayoutIfNeeded(LayoutInfo layoutInfo)
        {
            // This is the cheap path: effective ratios are recomputed from the current container
            // ratios, without resetting defaults, calling the modifier service or loading. Any
            // other flag combination, including neither flag set, goes through the full async
            // pass.
            if (NeedsRatioRecalculation && !NeedsFullRelayout)
            {
                NeedsRatioRecalculation = false;
                CalculateEffectiveColumnRatios(layoutInfo);
            }
            else
            {
                LayoutAndLoadIfNeededAsync(layoutInfo).Forget();
            }
        }

        private async Task LayoutAndLoadIfNeededAsync(LayoutInfo layoutInfo)
        {
            do
            {
                // Header visibility and ratios are redone, and both flags are cleared, before the
                // load await. A relayout or form change that arrives during the await then makes
                // the loop go around again.
                if (NeedsFullRelayout || _didSetFormSinceLastLoad)
                {
                    SetHeaderVisibility(layoutInfo);
                    CalculateColumnRatios(layoutInfo);
                    NeedsFullRelayout = false;
                    NeedsRatioRecalculation = false;

                    await LoadIfNeededAsync();
                }
            } while (NeedsFullRelayout || _didSetFormSinceLastLoad);

            // During a frame replace, Navigate calls LoadingFinished itself. An empty frame never
            // calls it from here.
            if (FormContainers.Any() && !_frameReplaceNavigationInProgress)
            {
                LoadingFinished();
            }
        }

        public void SetMainColumn(int mainColumn)
        {
            MainColumn = mainColumn;
        }

        private void SetHeaderVisibility(LayoutInfo layoutInfo)
        {
            foreach (var formContainer in FormContainers)
            {
                formContainer.SetHeaderVisibilityFromLayout(layoutInfo.FormHeadersVisible);
            }
        }

        public void CalculateColumnRatios(LayoutInfo layoutInfo)
        {
            CalculateDefaultColumnRatios();
            // The modifier service is called between the equal defaults and the effective pass, so
            // any ratios it leaves on the containers are what the effective pass reads.
            _layoutModifierService.OnLayoutFrame(this, layoutInfo);
            CalculateEffectiveColumnRatios(layoutInfo);
        }

        private void CalculateDefaultColumnRatios()
        {
            if (ColumnCount > 0)
            {
                // For example, 4 columns give each container 0.25. With no columns, nothing is
                // set.
                var width = 1.0f / ColumnCount;
                foreach (var formContainer in FormContainers)
                {
                    formContainer.SetRatio(width);
                }
            }
        }

        private void CalculateEffectiveColumnRatios(LayoutInfo layoutInfo)
        {
            if (ColumnCount == 0)
            {
                return;
            }

            // This is the minimum column width as a fraction of the screen. For example, 200 on a
            // 1000-wide screen gives 0.2.
            float minimumRatio = (float)layoutInfo.GetMinimumColumnWidth() / layoutInfo.ScreenWidth;

            var widthNedded = 0.0f;
            var widths = new float[ColumnCount];
            for (var i = 0; i < ColumnCount; i++)
            {
                // Every non-main column gets 0 when hidden, and otherwise at least minimumRatio.
                // The main column is filled in afterwards.
                if (i != MainColumn)
                {
                    float width = 0.0f;
                    if (FormContainers[i].Visible)
                    {
                        width = Math.Max(minimumRatio, FormContainers[i].Ratio);
                    }

                    widths[i] = width;
                    widthNedded += width;
                }
            }
            // The main column takes the rest, clamped at 0. For example, with 3 columns at 1/3 on
            // a 1000-wide screen and main column 1, the sides need 0.667 and main gets 0.333. On a
            // 500-wide screen (minimum 0.4), the sides need 0.8 and main gets 0.2. MainColumn must
            // be a valid index into widths.
            widths[MainColumn] = 1.0f - Math.Min(1.0f, widthNedded);

            CalculateSeparatorVisibilities(widths);

            EffectiveColumnRatios = widths;
            OnPropertyChanged(nameof(EffectiveColumnRatios));
        }

        private void CalculateSeparatorVisibilities(float[] effectiveColumnRatios)
        {
            // There is one separator between each pair of adjacent columns. Separator i shows only
            // if column i has width and some later column has width. For example, widths [0.5, 0,
            // 0.5] give [true, false].
            SeparatorVisibilities = new bool[effectiveColumnRatios.Length - 1];
            for (int i = 0; i < effectiveColumnRatios.Length - 1; i++)
            {
                var otherWidthVisible = false;
                if (effectiveColumnRatios[i] > 0.0f)
                {
                    for (int j = i + 1; j < effectiveColumnRatios.Length; j++)
                    {
                        if (effectiveColumnRatios[j] > 0.0f)
                        {
                            otherWidthVisible = true;
                            break;
                        }
                    }
                }

                SeparatorVisibilities[i] = otherWidthVisible;
            }
            OnPropertyChanged(nameof(SeparatorVisibilities));
        }

        public virtual void OnHidden()
        {
            foreach (var formContainer in FormContainers)
            {
                formContainer?.Form?.OnHidden();
            }
        }

        public virtual void OnShownAgain()
        {
            foreach (var formContainer in FormContainers)
            {
                formContainer?.Form?.OnShownAgain();
            }
        }


        public IFormContainer GetFormContainer(int columnIndex)
        {
            return GetFormContainerInternal(columnIndex);
        }

        public ILayoutableFormContainer GetLayoutableFormContainer(int columnIndex)
        {
            return GetFormContainerInternal(columnIndex);
        }

        private FormContainer GetFormContainerInternal(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= ColumnCount)
            {
                return null;
            }
            return FormContainers[columnIndex];
        }

        public IFormContainer GetFormContainerByFormId(string id)
        {
            // The first container whose form definition Id equals the given id, or null if none
            // does.
            return FormContainers.FirstOrDefault(fc => fc.Form.Definition.Id.Equals(id));
        }

        public IFormViewModel GetForm(int columnIndex)
        {
            return GetFormContainer(columnIndex)?.Form;
        }

        public FormContainer CreateFormContainer(int columnIndex, NavigationFlags navigationFlags = NavigationFlags.None)
        {
            if (columnIndex < 0)
            {
                return null;
            }
            // Containers are appended until the index exists. Each new one is reported to the
            // modifier service and forces a full relayout. Negative indexes return null without
            // changes.
            while (columnIndex >= ColumnCount)
            {
                var formContainer = new FormContainer(_mainThreadDispatcher, this)
                {
                    SourceNavigationFlags = navigationFlags
                };
                FormContainers.Add(formContainer);
                _layoutModifierService.OnCreateNewFormContainer(this, formContainer);
                NeedsFullRelayout = true;
            }

            // The flags are applied to the target container even when it already existed,
            // replacing its previous flags.
            FormContainers[columnIndex].SourceNavigationFlags = navigationFlags;
            return FormContainers[columnIndex];
        }

        internal bool FindForm(IFormViewModel form, out int columnIndex)
        {
            // Containers are matched by reference against their current form. The result is -1 and
            // false for null or for a form not in the frame.
            columnIndex = -1;
            if (form == null)
            {
                return false;
            }

            for (var i = 0; i < ColumnCount; i++)
            {
                if (FormContainers[i].Form == form)
                {
                    columnIndex = i;
                    return true;
                }
            }

            return false;
        }

        private void SetForm(int columnIndex, IFormViewModel formViewModel, bool isFormPreloaded, bool isKeptForm)
        {
            var container = FormContainers[columnIndex];

            // The progress subscription moves from the outgoing form to the incoming one, so the
            // frame's tracker follows the forms currently placed.
            if (container.Form != null)
            {
                UnregisterFromFormProgress(container.Form);
            }

            if (formViewModel != null)
            {
                RegisterToFormProgress(formViewModel);
            }

            container.SetForm(formViewModel, isFormPreloaded, isKeptForm);
        }

        public virtual bool MainFormMatchesCondition(Func<IFormViewModel, bool> condition)
        {
            var mainFormViewModel = GetForm(MainColumn);
            return mainFormViewModel != null && condition(mainFormViewModel);
        }

        bool IFormParent.IsDismissable(IFormViewModel formViewModel)
        {
            // Only the form in the main column counts as dismissable.
            return (formViewModel != null) && (GetForm(MainColumn) == formViewModel);
        }

        void IFormParent.Dismiss(IFormViewModel formViewModel)
        {
            // Dismissal is handed to the parent window as a predicate that matches this exact form
            // instance.
            _parentWindow.PurgeFrames(form => 
                form == formViewModel
            );
        }


        public async Task ReloadAsync()
        {
            // Forms reload one after another, each awaited before the next starts. Containers with
            // no form are skipped.
            foreach (var formContainer in FormContainers)
            {
                if (formContainer?.Form != null)
                {
                    await formContainer.Form.ReloadAsync();
                }
            }
        }


        public IProgressTracker ProgressTracker { get; }

        private void RegisterToFormProgress(IFormViewModel formViewModel)
        {
            ProgressTracker.RegisterSubTracker(formViewModel.ProgressTracker);
        }

        private void UnregisterFromFormProgress(IFormViewModel formViewModel)
        {
            ProgressTracker.UnregisterSubTracker(formViewModel.ProgressTracker);
        }

        public override void OnUnload()
        {
            // The frame's tracker is unloaded before the containers, and the base class is
            // unloaded last.
            ProgressTracker.OnUnload();
            foreach (var formContainer in FormContainers)
            {
                formContainer.OnUnload();
            }
            base.OnUnload();
        }
    }
}
