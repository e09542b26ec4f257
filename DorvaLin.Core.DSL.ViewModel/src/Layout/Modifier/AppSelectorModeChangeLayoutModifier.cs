/*
 * When the display class switches between a one-column and a two-column selector, rewrites every
 * tab's history so its app-selector frames fit the new layout. With a one-column selector, each
 * two-column frame from a root- or sub-group navigation is split into a selector frame, followed
 * by an app frame when the app form is kept. Otherwise, each such one-column frame is merged with
 * the app form of the app frame right after it, or with a new default app form. Each tab's edits
 * go through its own history manipulator, which is committed once at the end.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    [LayoutModifier]
    public class AppSelectorModeChangeLayoutModifier : AppSelectorLayoutModifierBase
    {
        public AppSelectorModeChangeLayoutModifier(INavigationDecisionService navigationDecisionService,
           ISpecialInAppReferenceProvider specialInAppReferenceProvider) : base(navigationDecisionService, specialInAppReferenceProvider)
        {
        }

        public override void OnDisplayClassChange(IManipulableWindow window, LayoutInfo layoutInfo, DisplayClass previousDisplayClass)
        {
            // A change that keeps the column mode, for example between two display classes that
            // both have a one-column selector, leaves all history as it is.
            if (!IsColumnModeChanged(previousDisplayClass, layoutInfo.DisplayClass))
            {
                return;
            }

            foreach (IManipulableTab tab in window.ManipulableTabs)
            {
                // Each tab gets its own manipulator, and HandleDisplayClassChange commits it after
                // rewriting that tab.
                IHistoryManipulator historyManipulator = tab.CreateHistoryManipulator();
                HandleDisplayClassChange(historyManipulator, layoutInfo);
            }
        }

        private bool IsColumnModeChanged(DisplayClass oldDisplayClass, DisplayClass newDisplayClass)
        {
            // True only when exactly one of the two display classes has a one-column selector.
            return HasOneColumnSelector(oldDisplayClass) != HasOneColumnSelector(newDisplayClass);
        }

        private void HandleDisplayClassChange(IHistoryManipulator historyManipulator, LayoutInfo layoutInfo)
        {
            // The new display class picks the direction: a one-column selector splits merged
            // frames, anything else merges separate ones.
            if (HasOneColumnSelector(layoutInfo.DisplayClass))
            {
                SeparateAppSelectors(historyManipulator);
            }
            else
            {
                MergeAppSelector(historyManipulator);
            }

            // Each tab is committed once, after all of its frames are rewritten, as a replacing
            // navigation without animation.
            historyManipulator.Commit(NavigationDirection.Replace, false, layoutInfo);
        }

        private void SeparateAppSelectors(IHistoryManipulator historyManipulator)
        {
            // Indices are gathered first and handled from highest to lowest, because each split
            // removes one frame and inserts one or two at that same index. Going upward would
            // shift the indices still waiting. ToArray runs the lazy search fully before any frame
            // changes. Example: merged frames at 1 and 3; splitting 3 first leaves index 1 valid.
            foreach (int mergedFrameIndex in FindMergedAppSelectorFrameIndices(historyManipulator).Reverse().ToArray())
            {
                IFrame mergedFrame = historyManipulator.GetFrame(mergedFrameIndex);

                ExtractFormsFromMergedAppSelectorFrame(historyManipulator, mergedFrame, mergedFrameIndex,
                    out IFormViewModel selectorForm, out IFormViewModel appForm);

                InsertSeparateAppSelectorFrames(historyManipulator, mergedFrame, mergedFrameIndex, selectorForm, appForm);
            }
        }

        private IEnumerable<int> FindMergedAppSelectorFrameIndices(IHistoryManipulator historyManipulator)
        {
            for (int i = 0; i < historyManipulator.FrameCount; ++i)
            {
                IFrame frame = historyManipulator.GetFrame(i);
                // A merged frame has two columns and RootGroupNavigation or SubGroupNavigation in
                // its source flags; a null frame fails the null-conditional test and is skipped.
                if (frame?.ColumnCount == 2 && (frame.SourceNavigationFlags.HasFlag(NavigationFlags.RootGroupNavigation) || frame.SourceNavigationFlags.HasFlag(NavigationFlags.SubGroupNavigation)))
                {
                    yield return i;
                }
            }
        }

        private void ExtractFormsFromMergedAppSelectorFrame(IHistoryManipulator historyManipulator, IFrame mergedFrame, int mergedFrameIndex,
          out IFormViewModel selectorForm, out IFormViewModel appForm)
        {
            // Column 0 holds the selector form and column 1 the app form. Both are detached before
            // the frame is removed, and the discard check runs while the merged frame is still in
            // the list, since it inspects the frame after it.
            selectorForm = historyManipulator.DetachForm(mergedFrame, 0);
            appForm = historyManipulator.DetachForm(mergedFrame, 1);
            if (ShouldDiscardAppFormOnFrame(historyManipulator, mergedFrame, mergedFrameIndex))
            {
                // The discarded form is unloaded and set to null, which tells
                // InsertSeparateAppSelectorFrames to add no app frame.
                appForm?.OnUnload();
                appForm = null;
            }
            historyManipulator.RemoveFrameAt(mergedFrameIndex);
        }

        private bool ShouldDiscardAppFormOnFrame(IHistoryManipulator historyManipulator, IFrame mergedFrame, int mergedFrameIndex)
        {
            // Check some special conditions, in which any existing included App form in mergedFrame should be discarded.
            bool appFormHasBeenAutoLoaded = mergedFrame.GetFormContainer(1)?.SourceNavigationFlags.HasFlag(NavigationFlags.ImplicitAppNavigation) == true;
            // When a later frame exists, only its flags decide: SubGroupNavigation or
            // AppNavigation discards the form, anything else keeps it, and the auto-load check is
            // ignored. When the merged frame is last, the form is dropped only if its container
            // came from an ImplicitAppNavigation.
            if (historyManipulator.FrameCount > mergedFrameIndex + 1)
            {
                // Discard the current App form, if a new one immediately takes its place
                IFrame nextFrame = historyManipulator.GetFrame(mergedFrameIndex + 1);
                if (nextFrame.SourceNavigationFlags.HasFlag(NavigationFlags.SubGroupNavigation) ||
                    nextFrame.SourceNavigationFlags.HasFlag(NavigationFlags.AppNavigation))
                {
                    return true;
                }
                return false;
            }
            return appFormHasBeenAutoLoaded;
        }

        private void InsertSeparateAppSelectorFrames(IHistoryManipulator historyManipulator, IFrame mergedFrame, int mergedFrameIndex,
          IFormViewModel selectorForm, IFormViewModel appForm)
        {
            NavigationFlags mergeNavFlags = mergedFrame.SourceNavigationFlags;
            IntentDefinition mergeIntent = mergedFrame.SourceIntent;

            // Both frames go in at the same index with the app frame first, so the selector frame
            // inserted after it lands in front. Example: a merged frame at 2 becomes the selector
            // at 2 and the app at 3.
            if (appForm != null)
            {
                // The app frame carries the app form's own intent and AppNavigation flags, which
                // is what ExtractFormsFromSeparateAppSelectorFrames checks for when it reuses the
                // form on a later merge.
                IFrame separateAppFrame = historyManipulator.CreateFrame(appForm.SourceIntent, NavigationFlags.AppNavigation);
                historyManipulator.AttachForm(separateAppFrame, 0, appForm, true, NavigationFlags.None);
                historyManipulator.InsertFrame(mergedFrameIndex, separateAppFrame);
            }

            // The selector frame takes over the merged frame's intent and flags, so
            // FindSeparateAppSelectorFrameIndices matches it again on a later merge.
            IFrame separateSelectorFrame = historyManipulator.CreateFrame(mergeIntent, mergeNavFlags);
            historyManipulator.AttachForm(separateSelectorFrame, 0, selectorForm, true, NavigationFlags.None);
            historyManipulator.InsertFrame(mergedFrameIndex, separateSelectorFrame);
        }

        private void MergeAppSelector(IHistoryManipulator historyManipulator)
        {
            // Same back-to-front order as splitting, since each merge removes one or two frames at
            // the index and inserts one there.
            foreach (int separateFrameIndex in FindSeparateAppSelectorFrameIndices(historyManipulator).Reverse().ToArray())
            {
                IFrame separateFrame = historyManipulator.GetFrame(separateFrameIndex);

                ExtractFormsFromSeparateAppSelectorFrames(historyManipulator, separateFrame, separateFrameIndex,
                    out IFormViewModel selectorForm, out IFormViewModel appForm, out bool appFormReused, out NavigationFlags appFormNavigationFlags);

                InsertMergedAppSelectorFrame(historyManipulator, separateFrame, separateFrameIndex,
                    selectorForm, appForm, appFormReused, appFormNavigationFlags);
            }
        }

        private IEnumerable<int> FindSeparateAppSelectorFrameIndices(IHistoryManipulator historyManipulator)
        {
            for (int i = 0; i < historyManipulator.FrameCount; ++i)
            {
                IFrame frame = historyManipulator.GetFrame(i);
                // One column plus root- or sub-group flags marks a separate selector frame, the
                // counterpart of the merged search.
                if (frame?.ColumnCount == 1 &&
                    (frame.SourceNavigationFlags.HasFlag(NavigationFlags.RootGroupNavigation) || frame.SourceNavigationFlags.HasFlag(NavigationFlags.SubGroupNavigation)))
                {
                    yield return i;
                }
            }
        }

        private void ExtractFormsFromSeparateAppSelectorFrames(IHistoryManipulator historyManipulator, IFrame appSelectorFrame, int separateFrameIndex,
          out IFormViewModel selectorForm, out IFormViewModel appForm, out bool appFormReused, out NavigationFlags appFormNavigationFlags)
        {
            selectorForm = historyManipulator.DetachForm(appSelectorFrame, 0);
            // Once the selector frame is gone, the frame that followed it sits at the same index,
            // so the next GetFrame reads the candidate app frame; the null test covers an empty
            // slot.
            historyManipulator.RemoveFrameAt(separateFrameIndex);

            IFrame appFrame = historyManipulator.GetFrame(separateFrameIndex);
            if (appFrame != null && appFrame.SourceNavigationFlags.HasFlag(NavigationFlags.AppNavigation) && appFrame.ColumnCount == 1)
            {
                // Reuse App form from the next frame, if its intent has the same history representation
                // as the intent of the default app form.
                if (appFrame.GetForm(0).SourceIntent?.PagesToKeep == 1)
                {
                    // The reused form keeps the app frame's flags and is reported as reused, and
                    // that frame is removed too, so two frames collapse into one.
                    appForm = historyManipulator.DetachForm(appFrame, 0);
                    historyManipulator.RemoveFrameAt(separateFrameIndex);
                    appFormReused = true;
                    appFormNavigationFlags = appFrame.SourceNavigationFlags;
                    return;
                }
            }

            // Otherwise, create a new default App form
            NavigationRequest defaultAppRequest = CreateImplicitDefaultAppNavigationRequest(selectorForm);
            // With no reusable frame, the app form comes from a new implicit default-app request,
            // is marked not reused, and takes that request's flags.
            appForm = defaultAppRequest.TargetForm;
            appFormReused = false;
            appFormNavigationFlags = defaultAppRequest.Flags;
        }

        private void InsertMergedAppSelectorFrame(IHistoryManipulator historyManipulator, IFrame selectorFrame, int separateFrameIndex,
          IFormViewModel selectorForm, IFormViewModel appForm, bool appFormReused, NavigationFlags appFormNavigationFlags)
        {
            // The merged frame keeps the selector frame's intent and flags, which a later split
            // restores onto the selector frame. Column 1 gets the app form with the reuse flag and
            // flags chosen during extraction.
            IFrame mergedFrame = historyManipulator.CreateFrame(selectorFrame.SourceIntent, selectorFrame.SourceNavigationFlags);
            historyManipulator.AttachForm(mergedFrame, 0, selectorForm, true, selectorFrame.SourceNavigationFlags);
            historyManipulator.AttachForm(mergedFrame, 1, appForm, appFormReused, appFormNavigationFlags);
            historyManipulator.InsertFrame(separateFrameIndex, mergedFrame);
        }
    }
}
