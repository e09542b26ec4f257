/*
 * Declares edits to a tab's frame history. It covers reading frames by index or the top frame,
 * creating a frame from an intent and flags, inserting, appending and removing frames, detaching
 * and attaching forms in frame columns, and a Commit that takes a direction, an animation switch
 * and layout info.
 */
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Layout.History
{
    public interface IHistoryManipulator
    {

        int FrameCount { get; }
        IFrame TopFrame { get; }

        IFrame GetFrame(int frameIndex);


        IFrame CreateFrame(IntentDefinition sourceIntent, NavigationFlags sourceNavigationFlags);
        void InsertFrame(int frameIndex, IFrame frame);


        void AppendFrame(IFrame frame);

        void RemoveLastFrame();
        void RemoveFrameAt(int frameIndex);
        /// <summary>
        /// matchFunc receives each frame and returns true for the frames to be removed.
        /// </summary>
        void RemoveMatchingFrames(System.Func<IFrame, bool> matchFunc);

        IFormViewModel DetachForm(IFrame frame, int columnIndex);
        void AttachForm(IFrame frame, int columnIndex, IFormViewModel formViewModel, bool isReusedForm, NavigationFlags navigationFlags = NavigationFlags.None);


        void Commit(NavigationDirection navigationDirection, bool animate, LayoutInfo layoutInfo);

    }
}
