/*
 * Edits a private list copy of a tab's history, so frames can be added, removed and given forms
 * before Commit writes the whole list back to the tab. The list's last element is treated as the
 * top frame. Removing a frame unloads it at once, while Commit replaces the tab history and shows
 * the current frame only when it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Layout.History
{
    internal class HistoryManipulator : IHistoryManipulator
    {
        public int FrameCount => _frames.Count;
        public IFrame TopFrame => _frames.LastOrDefault();

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ILayoutModifierService _layoutModifierService;
        private readonly IParentWindow _parentWindow;
        private readonly IManipulableTab _tab;
        private readonly List<IFrame> _frames = new List<IFrame>();

        /// <summary>
        /// Inserting each enumerated frame at index 0 reverses the enumeration order: a
        /// HistoryStack enumerates top first, so bottom A and top B become the list A, B, which
        /// matches TopFrame and the push order that Replace uses in Commit.
        /// </summary>
        internal HistoryManipulator(
            IMainThreadDispatcher mainThreadDispatcher,
            ILayoutModifierService layoutModifierService,
            IParentWindow parentWindow,
            IManipulableTab tab)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _layoutModifierService = layoutModifierService;
            _parentWindow = parentWindow;
            _tab = tab;

            // initialize with tab's frames
            tab.History.ApplyOnFrames(frame => _frames.Insert(0, frame));
        }

        public IFrame GetFrame(int frameIndex) =>
            (frameIndex < 0 || frameIndex >= _frames.Count) ? null : _frames[frameIndex];

        public IFrame CreateFrame(DSL.Model.Intent.IntentDefinition sourceIntent, NavigationFlags sourceNavigationFlags) =>
            new Frame(_mainThreadDispatcher, _layoutModifierService, _parentWindow, sourceIntent, sourceNavigationFlags);

        public void InsertFrame(int frameIndex, IFrame frame) => _frames.Insert(frameIndex, frame);
        public void AppendFrame(IFrame frame) => _frames.Add(frame);
        /// <summary>
        /// On an empty list this asks for index -1, which RemoveFrameAt ignores.
        /// </summary>
        public void RemoveLastFrame() => RemoveFrameAt(FrameCount - 1);
        public void RemoveFrameAt(int frameIndex)
        {
            if (frameIndex < 0 || frameIndex >= _frames.Count)
                return;
            var frame = _frames[frameIndex];
            // The frame leaves the list before OnUnload runs, and it is unloaded even though
            // Commit has not happened yet.
            _frames.RemoveAt(frameIndex);
            frame.OnUnload();
        }

        public void RemoveMatchingFrames(Func<IFrame, bool> matchFunc)
        {
            // Walks backwards so that removing index i does not shift frames not yet visited: with
            // A, B, C where B and C match, C is removed at i = 2 and B at i = 1.
            for (var i = _frames.Count - 1; i >= 0; i--)
            {
                var frame = _frames[i];
                if (matchFunc(frame))
                    RemoveFrameAt(i);
            }
        }

        public IFormViewModel DetachForm(IFrame frame, int columnIndex)
        {
            // Only a FormContainer can detach; any other container, or none, gives null, and an
            // empty container returns null without a detach.
            var formContainer = frame.GetFormContainer(columnIndex) as FormContainer;
            if (formContainer == null)
                return null;

            var previousForm = formContainer.Form;
            if (previousForm != null)
                formContainer.DetachForm();
            return previousForm;
        }

        public void AttachForm(IFrame frame, int columnIndex, IFormViewModel formViewModel, bool isReusedForm, NavigationFlags navigationFlags = NavigationFlags.None)
        {
            // Only a concrete Frame can create a container; for any other IFrame the call does
            // nothing.
            var formContainer = (frame as Frame)?.CreateFormContainer(columnIndex, navigationFlags);
            formContainer?.SetForm(formViewModel, isReusedForm, false);
        }

        public void Commit(NavigationDirection navigationDirection, bool animate, LayoutInfo layoutInfo)
        {
            // nowhere to commit
            if (_tab == null)
                return;

            // This is captured before Replace so the reference comparison below can tell whether
            // the new history has a different current frame.
            var previousFrame = _tab.CurrentFrame;
            _tab.History.Replace(_frames);

            // if tab is the active tab AND frames stack has been changed => navigate
            if (!ReferenceEquals(previousFrame, _tab.CurrentFrame) && _tab.CurrentFrame != null)
                _tab.ShowCurrentFrame(navigationDirection, animate, layoutInfo);
        }
    }
}
